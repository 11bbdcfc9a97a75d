/*
 * Plays the horn at most once per timeout window. TryHonk marks the horn as used, restarts the
 * timer and plays the clip. When the timer elapses it calls ResetHonk, which allows the next honk.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Driving
{
    [RequireComponent(typeof(AssignRandomClipToAudioSource))]
    [RequireComponent(typeof(TimerEvent))]
    public class Horn : MonoBehaviour
    {
        private AssignRandomClipToAudioSource _audio;
        private TimerEvent _honkTimeout;
        private bool _hasHonked;

        private void Awake()
        {
            _audio = GetComponent<AssignRandomClipToAudioSource>();
            _honkTimeout = GetComponent<TimerEvent>();
            _honkTimeout.OnTimerElapsed.AddListener(ResetHonk);
        }

        public void ResetHonk()
        {
            _hasHonked = false;
        }

        public bool TryHonk()
        {
            // While a reset is pending, further calls return false and do not restart the timer,
            // so rapid calls cannot stretch the window.
            if (_hasHonked)
            {
                return false;
            }

            _hasHonked = true;
            _honkTimeout.Restart();
            _audio.Source.Play();
            return true;
        }
    }
}
