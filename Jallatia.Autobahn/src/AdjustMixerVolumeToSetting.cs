/*
 * Pushes each volume setting to the AudioMixer when the component starts. For each setting,
 * Setting.Use receives a callback that writes volume.Scale(-20f, 20f) to the mixer parameter named
 * after the setting with its "Setting/" prefix removed.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Jallatia.Autobahn
{
    public class AdjustMixerVolumeToSetting : MonoBehaviour
    {
        public AudioMixer Mixer;
        
        private void Start()
        {
            SyncSetting(Settings.Instance.MasterVolume);
            SyncSetting(Settings.Instance.MusicVolume);
            SyncSetting(Settings.Instance.SoundVolume);
            SyncSetting(Settings.Instance.HornVolume);
            SyncSetting(Settings.Instance.ItemVolume);
            SyncSetting(Settings.Instance.FootstepVolume);
            SyncSetting(Settings.Instance.WeatherEffectVolume);
        }

        private void SyncSetting(Settings.Setting<percent> setting)
        {
            setting.Use(volume => Mixer.SetFloat(setting.Name.Replace("Setting/", string.Empty), volume.Scale(-20f, 20f)));
        }
    }
}
