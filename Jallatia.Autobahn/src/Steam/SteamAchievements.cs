/*
 * Keeps persistent player statistics and achievements in PlayerPrefs under fixed keys, and
 * registers each one as a news reporter so episodes can mention totals and this-run gains. Each
 * stat reads its saved value when constructed and keeps it as the run baseline. It writes back
 * only when a change exceeds its tolerance. Other components reach these through the static
 * Instance, which is set only in Awake.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.News;
using UnityEngine;
using UnityEngine.Events;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Jallatia.Autobahn.Steam
{
  public class SteamAchievements : MonoBehaviour
  {
    /// <summary>
    /// This is assigned in Awake, so a later Awake on another instance overwrites it.
    /// </summary>
    public static SteamAchievements Instance;

    public NewsShow NewsShow;
    public Stat<float> DistanceTravelled;
    public Stat<int> VehiclesDestroyedByPolice;
    public Stat<int> VehiclesDestroyedByBoost;
    public Stat<int> ItemsPickedUp;
    public Stat<int> Deaths;
    public Stat<int> Highscore;
    public Achievement PlayedTutorial;
    public Achievement MoreThan100Score;
    public Achievement MoreThan1000Score;
    public Achievement MoreThan10000Score;
    public Achievement ReachedMaxSpeed;
    public Achievement VisitedAllSections;

    public delegate string NewsStoryGeneratorDelegate<T>([NotNull] NewsShow.NewsContext context,
      [NotNull] Stat<T> stat);

    /// <summary>
    /// Lets call sites list generators inline as params while passing an IEnumerable to the stat
    /// constructors.
    /// </summary>
    private static IEnumerable<NewsStoryGeneratorDelegate<T>> NewsStoryGenerators<T>(
      params NewsStoryGeneratorDelegate<T>[] generators) => generators;

    private void Awake()
    {
      Debug.LogFormat("Steam achievements {0} ready", this);
      Instance = this;

      // T appears only in the constraint, which C# inference ignores, so both type arguments are
      // spelled out. A tolerance of 100 writes distance only after it moves 100 from the last
      // written value. In the second story, saved 300 plus 250 this run gives Current 550 and
      // ThisRun 250, which passes both tests.
      RegisterStat<Stat<float>, float>(out DistanceTravelled,
        new StatFloat("Stat/DistanceTravelled", NewsStoryGenerators<float>(
          (context, distance) => distance.ThisRun > 1f
            ? $"The criminal is still on the loose, currently {distance.ThisRun:F} meters away from the location of the heist!"
            : null,
          (context, distance) => (distance.ThisRun < distance.Current) && (distance.Current > 500f)
            ? $"Police facts: No criminal has ever evaded the police for longer than {distance.Current:F} meters!"
            : null), 100f));

      RegisterStat<Stat<int>, int>(out VehiclesDestroyedByPolice,
        new StatInt("Stat/VehiclesDestroyedByPolice", NewsStoryGenerators<int>(
          (context, destroyed) => destroyed.ThisRun > 1
            ? $"So far {destroyed.ThisRun} civilian vehicles have obstructed justice and " +
              "had to be destroyed by the police in this chase."
            : null,
          (context, destroyed) => destroyed.Current > 1
            ? $"Over {destroyed.Current} vehicles in total have been destroyed by the police in other chases. " +
              "Stay out of their way so that they can keep us safe!"
            : null)));

      RegisterStat<Stat<int>, int>(out VehiclesDestroyedByBoost,
        new StatInt("Stat/VehiclesDestroyedByBoost", NewsStoryGenerators<int>(
          (context, destroyed) => destroyed.ThisRun > 1
            ? $"Travel advisory: {context.About.name.FirstToUpper()} has already destroyed " +
              $"over {destroyed.ThisRun} vehicles by brute force! Stay away from the Autobahn if possible."
            : null)));

      RegisterStat<Stat<int>, int>(out ItemsPickedUp,
        new StatInt("Stat/ItemsPickedUp", NewsStoryGenerators<int>(
          (context, pickedUp) => pickedUp.ThisRun > 1
            ? $"At least {pickedUp.ThisRun} items have been picked up by the criminal, to be used against the police."
            : null)));

      RegisterStat<Stat<int>, int>(out Deaths, new StatInt("Stat/Deaths",
        NewsStoryGenerators<int>(
          (context, deaths) => deaths.Current > 1 ? $"{deaths.Current} other accomplices have been caught and eliminated on the spot" : null)));

      RegisterStat<Stat<int>, int>(out Highscore,
        new StatInt("Stat/Highscore", NewsStoryGenerators<int>(
          (context, highscore) => highscore.Current > 1
            ? $"Thug Rating: The best local criminal was awarded a score of {highscore.Current} on our criminal scoring system!"
            : null)));

      RegisterStat<Achievement, bool>(out PlayedTutorial, new Achievement("Achievement/PlayedTutorial"));

      // Achievement stories test ThisRun, which is true only if the flag was switched on during
      // this session, not when it was already saved as granted.
      RegisterStat<Achievement, bool>(out MoreThan100Score, new Achievement("Achievement/MoreThan100Score",
        NewsStoryGenerators<bool>((context, score) => score.ThisRun
          ? "The police has begun chasing a bank robber! We are right on their tail with the news helicopter - Stay tuned for updates!"
          : null)));

      RegisterStat<Achievement, bool>(out MoreThan1000Score, new Achievement("Achievement/MoreThan1000Score",
        NewsStoryGenerators<bool>((context, score) => score.ThisRun
          ? $"{context.About.name.FirstToUpper()} is not stopping. Police has been authorized to utilize lethal force according to their PR representative."
          : null)));

      RegisterStat<Achievement, bool>(out MoreThan10000Score, new Achievement("Achievement/MoreThan10000Score",
        NewsStoryGenerators<bool>((context, score) => score.ThisRun
          ? "Police budget has been cut in half for next season due to their inability to cut the bank robber on the loose!"
          : null)));

      RegisterStat<Achievement, bool>(out ReachedMaxSpeed, new Achievement("Achievement/ReachedMaxSpeed",
        NewsStoryGenerators<bool>((context, score) => score.ThisRun
          ? "According to preliminary image analysis the criminal is moving at an inhuman speed of over 100m/s! " +
            "Work out plans available on our website for free for just 25€!"
          : null)));

      RegisterStat<Achievement, bool>(out VisitedAllSections, new Achievement("Achievement/VisitedAllSections",
        NewsStoryGenerators<bool>((context, visited) => visited.ThisRun
          ? "The bank robber has seen every type of landscape in our country during their escape from the police."
          : null)));
    }

    private void RegisterStat<TStat, T>(out TStat holder, TStat stat) where TStat : Stat<T>
    {
      // The NewsShow field must be assigned before Awake. The same object goes into the reporter
      // list and, through the out parameter, into the named field.
      NewsShow.Reporters.Add(stat);
      holder = stat;
    }

    /// <summary>
    /// The args carry the stat itself, so listeners read Current, ThisRun or Name from it.
    /// </summary>
    public class StatEvent<T> : UnityEvent<StatEvent<T>.Args>
    {
      public class Args : EventArgs
      {
        public Stat<T> Stat;
      }
    }

    public abstract class Stat<T> : NewsShow.INewsReporter
    {
      private T _current;
      public readonly StatEvent<T> OnChange = new StatEvent<T>();
      private readonly T _initial;
      private T _lastSent;
      public readonly string Name;

      private readonly NewsStoryGeneratorDelegate<T>[] _newsStoryGenerators;
      private readonly T _tolerance;

      public Stat(string name, IEnumerable<NewsStoryGeneratorDelegate<T>> newsStoryGenerators = null)
      {
        Name = name;
        // A null generator list becomes an empty array, so _newsStoryGenerators is never null.
        _newsStoryGenerators = newsStoryGenerators?.ToArray() ?? Array.Empty<NewsStoryGeneratorDelegate<T>>();

        // Read is a virtual call from the base constructor. Derived overrides therefore run before
        // their own constructor bodies and must not rely on fields those bodies set.
        _current = Read(name);
        Debug.LogFormat("[Stat] Read {0}: {1}", name, _current);

        // _initial is the baseline for ThisRun, and _lastSent starts equal to it, so setting the
        // saved value again writes nothing.
        _initial = _current;
        _lastSent = _current;
      }

      protected abstract T Read(string name);

      protected abstract void Write(string name, T value);

      protected abstract T ThisRunDifference(T current, T initial);

      protected abstract bool Tolerance(T lastSent, T value);

      public virtual string GenerateNewsStory(NewsShow.NewsContext context) =>
        _newsStoryGenerators.Random()?.Invoke(context, this);

      /// <summary>
      /// Example for ints: saved 3 and now 7 gives 4; a value below the saved one clamps to 0.
      /// </summary>
      public T ThisRun => ThisRunDifference(_current, _initial);

      public T Current
      {
        get => _current;
        set
        {
          _current = value;
          // _current always updates, but writing and notifying happen only outside the tolerance
          // band around the last written value. Distance example with tolerance 100: after writing
          // 1000, setting 1050 changes Current silently, and setting 1100 writes and fires
          // OnChange.
          if (!Tolerance(_lastSent, value))
          {
            Debug.LogFormat("[Stat] Write {0}: {1}", Name, value);
            try
            {
              Write(Name, value);
              // _lastSent advances only on a successful write, so after a failure the next change
              // past tolerance retries.
              _lastSent = value;
            }
            catch (Exception e)
            {
              Debug.LogErrorFormat("[Stat] Failed to write {2} stat {0} as {1}: {3}",
                Name, value, typeof(T), e.Message);
            }

            // OnChange fires even when the write failed, and Current already holds the new value.
            OnChange.Invoke(new StatEvent<T>.Args
            {
              Stat = this
            });
          }
        }
      }
    }

    private class StatInt : Stat<int>
    {
      public StatInt(string name, [CanBeNull] IEnumerable<NewsStoryGeneratorDelegate<int>>
        newsStoryGenerators = null) : base(name, newsStoryGenerators)
      {
      }

      protected override int Read(string name) => PlayerPrefs.GetInt(name);

      protected override void Write(string name, int value) => PlayerPrefs.SetInt(name, value);

      protected override int ThisRunDifference(int current, int initial) => Mathf.Max(current - initial, 0);

      protected override bool Tolerance(int lastSent, int value) => lastSent == value;

      public override string GenerateNewsStory(NewsShow.NewsContext context)
      {
        var story = base.GenerateNewsStory(context);
        // Stat stories are wrapped in rich-text colour tags: blue for counters, red for
        // achievements.
        return story == null ? null : $"<color=blue>{story}</color>";
      }
    }

    private class StatFloat : Stat<float>
    {
      private readonly float _tolerance;

      public StatFloat(string name, [CanBeNull] IEnumerable<NewsStoryGeneratorDelegate<float>> newsStoryGenerators = null,
        float tolerance = 0.1f) : base(name, newsStoryGenerators) =>
        _tolerance = tolerance;

      protected override float Read(string name) => PlayerPrefs.GetFloat(name);

      protected override void Write(string name, float value) => PlayerPrefs.SetFloat(name, value);

      protected override float ThisRunDifference(float current, float initial) => Mathf.Max(current - initial, 0f);

      /// <summary>
      /// The comparison is against the last written value, not the previous set, so small
      /// increments add up until they reach the tolerance.
      /// </summary>
      protected override bool Tolerance(float lastSent, float value) => Math.Abs(lastSent - value) < _tolerance;

      public override string GenerateNewsStory(NewsShow.NewsContext context)
      {
        var story = base.GenerateNewsStory(context);
        return story == null ? null : $"<color=blue>{story}</color>";
      }
    }

    public class Achievement : Stat<bool>
    {
      private bool _thisRun;

      /// <summary>
      /// Granted is an alias for Current, so granting goes through the same tolerance check and
      /// write.
      /// </summary>
      public bool Granted
      {
        get => Current;
        set => Current = value;
      }

      public Achievement(string name, [CanBeNull] IEnumerable<NewsStoryGeneratorDelegate<bool>>
        newsStoryGenerators = null) : base(name, newsStoryGenerators)
      {
      }

      /// <summary>
      /// Stored as an int with 1 meaning granted; any other value, including the default 0 for a
      /// missing key, reads as false.
      /// </summary>
      protected override bool Read(string name) => PlayerPrefs.GetInt(name) == 1;

      protected override void Write(string name, bool value)
      {
        // Write is reached only when the value differs from the last written one, so _thisRun
        // holds the latest change this session: true after granting, false after revoking.
        _thisRun = value;
        PlayerPrefs.SetInt(name, value ? 1 : 0);
      }

      /// <summary>
      /// Both arguments are ignored; ThisRun reports the session flag set in Write instead of a
      /// difference.
      /// </summary>
      protected override bool ThisRunDifference(bool current, bool initial) => _thisRun;

      protected override bool Tolerance(bool lastSent, bool value) => lastSent == value;

      public override string GenerateNewsStory(NewsShow.NewsContext context)
      {
        var story = base.GenerateNewsStory(context);
        return story == null ? null : $"<color=red>{story}</color>";
      }
    }
  }
}
