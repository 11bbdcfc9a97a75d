/*
 * Binds each settings toggle and slider to its stored setting in both directions and keeps one
 * reset action per binding. The reset button therefore restores the settings and the controls
 * together. SetupUI runs from the base class's Start and does all the wiring. The tutorial button
 * shows how many tutorials are finished and resets that setting on click.
 */
using Jallatia.Autobahn.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public class SettingsUIController : UIControllerBehaviour
    {
        public Toggle ToggleSirenLights;
        public Button ButtonTutorial;

        public Toggle ToggleBlood;
        public Toggle ToggleDisableCutscenes;
        public Toggle ToggleInvertItemScroll;

        public Slider SliderVolume;
        public Slider SliderGameMusic;
        public Slider SliderGameSounds;
        public Slider SliderHornSounds;
        public Slider SliderItemSounds;
        public Slider SliderFootstepSounds;
        public Slider SliderWeatherEffectSounds;

        public Button ButtonReset;
        private readonly HashSet<string> _oldTutorials = new HashSet<string>();
        /// <summary>
        /// Filled by SyncElement, one entry per bound control, and run in that order by
        /// ResetSettings.
        /// </summary>
        private List<Action> _resetFns = new List<Action>();

        protected override void SetupUI()
        {
            _oldTutorials.Add(name);

            ButtonReset.onClick.AddListener(ResetSettings);

            // turn siren color on or off
            SyncElement(ToggleSirenLights.AsGenericBool(), Settings.Instance.DisableFlashingColors);

            // blood particle effects on or off
            SyncElement(ToggleBlood.AsGenericBool(), Settings.Instance.ReducedViolence);

            // cut scenes on or off
            SyncElement(ToggleDisableCutscenes.AsGenericBool(), Settings.Instance.DisableCutscenes);

            // item selection up/down direction
            SyncElement(ToggleInvertItemScroll.AsGenericBool(), Settings.Instance.InvertItemScrollDirection);

            // master volume
            SyncElement(SliderVolume.AsGenericPercent(), Settings.Instance.MasterVolume);

            // game music volume
            SyncElement(SliderGameMusic.AsGenericPercent(), Settings.Instance.MusicVolume);

            // game sounds volume
            SyncElement(SliderGameSounds.AsGenericPercent(), Settings.Instance.SoundVolume);

            // horn sounds volume
            SyncElement(SliderHornSounds.AsGenericPercent(), Settings.Instance.HornVolume);

            // item sounds volume
            SyncElement(SliderItemSounds.AsGenericPercent(), Settings.Instance.ItemVolume);

            // footstep sounds volume
            SyncElement(SliderFootstepSounds.AsGenericPercent(), Settings.Instance.FootstepVolume);

            // weather effect volume
            SyncElement(SliderWeatherEffectSounds.AsGenericPercent(), Settings.Instance.WeatherEffectVolume);

            // The button is disabled when nothing is finished; with two finished tutorials its
            // label reads "Reset 2 Tutorials".
            Settings.Instance.TutorialsFinished.Use(tutorials =>
            {
                var finishedCount = tutorials.Count();
                ButtonTutorial.interactable = finishedCount > 0;
                ButtonTutorial.GetComponentInChildren<TextMeshProUGUI>(true).text =
                    $"Reset {finishedCount} Tutorials";
            });

            // Resets the finished-tutorials setting, the same one that EndTutorialTrigger writes
            // and TutorialWorldGenerator reads.
            ButtonTutorial.onClick.AddListener(() => { Settings.Instance.TutorialsFinished.Reset(); });
        }

        /// <summary>
        /// The finished tutorials are left alone here, because only SyncElement bindings add to
        /// _resetFns.
        /// </summary>
        private void ResetSettings()
        {
            foreach (var fn in _resetFns)
            {
                fn();
            }
        }

        /// <summary>
        /// settingToElement and elementToSetting convert between the stored type and the control's
        /// type. The reset action resets the setting first, then copies the fresh value into the
        /// control; otherwise the control would keep showing the old value.
        /// </summary>
        private void SyncElement<TElement, TElementValue, TSettingValue>(
            TElement element,
            Settings.Setting<TSettingValue> setting,
            Func<TSettingValue, TElementValue> settingToElement,
            Func<TElementValue, TSettingValue> elementToSetting) where TElement : GenericUnityInput<TElementValue>
        {
            Debug.LogFormat("[SETTINGS UI CONTROLLER] Syncing visual element {0} to setting {1}", element, setting.Name);
            // The control is set before the change listener is attached, so this initial value
            // does not go through that listener.
            element.Value = settingToElement(setting.Current);
            element.OnChanged.AddListener(evt =>
            {
                Debug.LogFormat("[SETTINGS UI CONTROLLER] New value {0}", evt.NewValue);
                setting.Current = elementToSetting(evt.NewValue);
            });
            _resetFns.Add(() =>
            {
                setting.Reset();
                element.Value = settingToElement(setting.Current);
            });
        }

        /// <summary>
        /// Every binding above uses this overload, because each control's value type equals its
        /// setting's type, so both conversions pass values through unchanged.
        /// </summary>
        private void SyncElement<TElement, TValue>(TElement element, Settings.Setting<TValue> setting)
            where TElement : GenericUnityInput<TValue>
            => SyncElement(element, setting, v => v, v => v);
    }
}
