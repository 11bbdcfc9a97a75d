/*
 * Builds and airs news episodes. Each registered reporter may give one story, blank ones are
 * dropped, and the rest are shuffled; OnGenerateStories listeners can then edit the list. A
 * non-empty list becomes CurrentShow until its Finished event fires. Reporters come from the
 * built-in pools added in Awake and from stats that SteamAchievements adds to the public list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Jallatia.Autobahn.News
{
  public class NewsShow : MonoBehaviour
  {
    [Serializable]
    public class NewsEvent : UnityEvent<NewsContext>
    {
    }

    public NewsEvent OnGenerateStories;
    public NewsEvent OnAirEpisode;
    public NewsEvent OnEndEpisode;

    [NonSerialized] public readonly List<INewsReporter> Reporters = new List<INewsReporter>();
    [NonSerialized] [CanBeNull]
    public NewsContext CurrentShow;

    private void Awake()
    {
      // Each reporter picks one line at random from its pool; the entries that return null let a
      // reporter contribute nothing, and the greeting pool has no such entry.
      Reporters.Add(new SimpleNewsReporter(
        context => $"Welcome to the news at {context.Date}",
        context => $"The time is {context.Date} and these are the news"));
      
      Reporters.Add(new SimpleNewsReporter(
        context => "Local politician signs massive Autobahn improvement bill",
        context => "More than 80% of the population is dissatisfied with Autobahn road quality, survey says",
        context => "Autobahn driver mortality rate lies at record low of 15%!",
        context => null));

      Reporters.Add(new SimpleNewsReporter(
        context => $"Stocks: NWSC +{Random.Range(0.01f, 5f):F}%",
        context => "Several fortune 500 companies declared bankruptcy after massive bank heist!",
        context => null));

      Reporters.Add(new SimpleNewsReporter(
        context => "Advertisement: Jallatia.example",
        context => "Advertisement: New game release by Jallatia: Autobahn",
        context => "Advertisement: Sad that work time is already over? Play the realistic " +
                   "office hole puncher Simulator by Jallatia: sim-locher!",
        context => "Advertisement: Try the new Acorn-Cheese! Healthy and made from purely natural ingredients! " +
                   "<size=5>(May contain biological contamination)</size>",
        context => null));
    }

    public void AirNewEpisodeNow(Character about)
    {
      var context = new NewsContext
      {
        About = about,
        Show = this
      };
      // Sorting by a fresh random key per story shuffles the order.
      context.Stories.AddRange(Reporters
        .Select(reporter => reporter.GenerateNewsStory(context))
        .Where(story => !string.IsNullOrWhiteSpace(story))
        .OrderBy(story => Random.Range(1f, 100f)));
      
      // This runs before the count check, so listeners can add or remove stories and so decide
      // whether anything airs.
      OnGenerateStories.Invoke(context);

      Debug.LogFormat("[NEWS SHOW] {0} generated news stories:\n{1}", this, string.Join(" +++ ", context.Stories));

      // With no stories nothing airs, CurrentShow is left unchanged and neither OnAirEpisode nor
      // OnEndEpisode fires.
      if (context.Stories.Count > 0)
      {
        CurrentShow = context;
        OnAirEpisode.Invoke(context);
        context.Finished.AddListenerOnce(() =>
        {
          // CurrentShow is cleared only if no newer episode has replaced it, so a late Finished
          // from an old context cannot end the current one.
          if (CurrentShow == context)
            CurrentShow = null;
          OnEndEpisode.Invoke(context);
        });
      }
    }

    public class NewsContext
    {
      public DateTime Date;
      public Character About;
      public NewsShow Show;

      public readonly List<string> Stories = new List<string>();
      public readonly UnityEvent Finished = new UnityEvent();

      public NewsContext()
      {
        Date = DateTime.Now;
      }
    }

    public interface INewsReporter
    {
      [CanBeNull] string GenerateNewsStory(NewsContext context);
    }

    private class SimpleNewsReporter : INewsReporter
    {
      private readonly Func<NewsContext, string>[] _fns;

      public SimpleNewsReporter(params Func<NewsContext, string>[] fns)
      {
        _fns = fns;
      }

      public string GenerateNewsStory(NewsContext context)
      {
        // A null story from here is later dropped by the blank-story filter in AirNewEpisodeNow.
        return _fns.Random()?.Invoke(context);
      }
    }
  }
}
