using UnityEngine;

namespace Jallatia.Autobahn.Driving
{
    /// <summary>
    /// Switches its light on and off every Interval seconds while Blinking, and keeps it off otherwise.
    /// </summary>
    public class Indicator : MonoBehaviour
    {
        public bool Blinking;
        public Light Light;
        public float Interval = 0.5f;

        private float _time;

        private void Update()
        {
            _time = Blinking ? _time + Time.deltaTime : 0f;
            if (Light)
                Light.enabled = Blinking && _time % (2f * Interval) < Interval;
        }

        /// <summary>
        /// Puts the other indicators in step with this one.
        /// </summary>
        public void SyncIndicator(Indicator[] others)
        {
            foreach (var other in others)
                other._time = _time;
        }
    }
}
