using System;
using System.Linq;
using Jallatia.Autobahn.Generic;
using UnityEngine;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// The player's settings, each stored in PlayerPrefs under its Name. Plain data, so it is usable from
    /// any Awake.
    /// </summary>
    public class Settings
    {
        public static readonly Settings Instance = new Settings();

        public readonly Setting<percent> MasterVolume = Volume("MasterVolume");
        public readonly Setting<percent> MusicVolume = Volume("MusicVolume");
        public readonly Setting<percent> SoundVolume = Volume("SoundVolume");
        public readonly Setting<percent> HornVolume = Volume("HornVolume");
        public readonly Setting<percent> ItemVolume = Volume("ItemVolume");
        public readonly Setting<percent> FootstepVolume = Volume("FootstepVolume");
        public readonly Setting<percent> WeatherEffectVolume = Volume("WeatherEffectVolume");
        public readonly Setting<bool> ReducedViolence = Flag("ReducedViolence");
        public readonly Setting<bool> DisableFlashingColors = Flag("DisableFlashingColors");
        public readonly Setting<bool> DisableCutscenes = Flag("DisableCutscenes");
        public readonly Setting<bool> InvertItemScrollDirection = Flag("InvertItemScrollDirection");
        public readonly TagSetting TutorialsFinished = new TagSetting("Setting/TutorialsFinished");

        /// <summary>
        /// The default of 0.5 sits in the middle of the mixer's range, at 0 dB.
        /// </summary>
        private static Setting<percent> Volume(string name) => new Setting<percent>("Setting/" + name, 0.5f,
            key => PlayerPrefs.GetFloat(key), (key, value) => PlayerPrefs.SetFloat(key, value));

        private static Setting<bool> Flag(string name) => new Setting<bool>("Setting/" + name, false,
            key => PlayerPrefs.GetInt(key) == 1, (key, value) => PlayerPrefs.SetInt(key, value ? 1 : 0));

        public class Setting<T>
        {
            public readonly string Name;
            private readonly T _default;
            private readonly Func<string, T> _read;
            private readonly Action<string, T> _write;
            private Action<T> _listeners;

            public Setting(string name, T defaultValue, Func<string, T> read, Action<string, T> write)
            {
                Name = name;
                _default = defaultValue;
                _read = read;
                _write = write;
            }

            /// <summary>
            /// Setting stores the value and notifies every Use listener of a live object.
            /// </summary>
            public T Current
            {
                get => PlayerPrefs.HasKey(Name) ? _read(Name) : _default;
                set
                {
                    _write(Name, value);
                    Notify(value);
                }
            }

            /// <summary>
            /// Calls the listener with the current value now and again on every change.
            /// </summary>
            public void Use(Action<T> listener)
            {
                _listeners += listener;
                listener(Current);
            }

            public void Reset()
            {
                PlayerPrefs.DeleteKey(Name);
                Notify(Current);
            }

            /// <summary>
            /// A listener whose object has been destroyed, such as one of a scene left behind, is dropped.
            /// </summary>
            private void Notify(T value)
            {
                foreach (Action<T> listener in _listeners?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    if (listener.Target is UnityEngine.Object owner && !owner)
                        _listeners -= listener;
                    else
                        listener(value);
                }
            }

            public static implicit operator T(Setting<T> setting) => setting.Current;
        }

        /// <summary>
        /// A set of names, stored one per line.
        /// </summary>
        public class TagSetting : Setting<string[]>
        {
            public TagSetting(string name) : base(name, Array.Empty<string>(),
                key => PlayerPrefs.GetString(key).Split('\n', StringSplitOptions.RemoveEmptyEntries),
                (key, value) => PlayerPrefs.SetString(key, string.Join("\n", value)))
            {
            }

            /// <summary>
            /// Returns true only when the name was not in the set yet.
            /// </summary>
            public bool AddTag(string tag)
            {
                if (Current.Contains(tag))
                    return false;
                Current = Current.Append(tag).ToArray();
                return true;
            }
        }
    }
}
