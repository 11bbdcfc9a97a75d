/*
 * Wraps Unity Slider and Toggle controls behind one typed interface, GenericUnityInput<T>. Its
 * Value reads and writes the control directly, and it has an OnChanged event. The extension
 * methods create the wrappers. Each wrapper's constructor subscribes to the control's
 * onValueChanged and re-raises it with itself as Target and the new value, so callers can treat
 * different controls alike.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public abstract class GenericUnityInput<T>
    {
        /// <summary>
        /// Held as a plain Object; each subclass casts it back to the control type its constructor
        /// received.
        /// </summary>
        public readonly Object Native;

        /// <summary>
        /// Setting Value writes straight to the control, and Unity controls raise onValueChanged
        /// when their value changes, so OnChanged can fire from a set too.
        /// </summary>
        public abstract T Value { get; set; }

        public readonly InputEvent OnChanged = new InputEvent();

        protected GenericUnityInput(Object native)
        {
            Native = native;
        }

        [System.Serializable]
        public class InputEvent : UnityEvent<InputEvent.Args>
        {
            public class Args : System.EventArgs
            {
                public GenericUnityInput<T> Target;
                public T NewValue;
            }
        }
    }

    public static class GenericUnityInputExtensions
    {
        /// <summary>
        /// Every call builds a new wrapper with its own listener on the control, so wrapping one
        /// slider twice gives two independent OnChanged events.
        /// </summary>
        public static GenericUnityInput<float> AsGenericFloat(this Slider native)
        {
            return new SliderFloatGenericUnityInput(native);
        }

        public static GenericUnityInput<percent> AsGenericPercent(this Slider native)
        {
            // The slider value is neither rescaled nor clamped; the percent wrapper depends on
            // implicit conversions between float and percent in both directions.
            return new SliderPercentGenericUnityInput(native, false);
        }

        public static GenericUnityInput<bool> AsGenericBool(this Toggle native)
        {
            return new ToggleBoolGenericUnityInput(native);
        }

        private class ToggleBoolGenericUnityInput : GenericUnityInput<bool>
        {
            public ToggleBoolGenericUnityInput(Toggle native) : base(native)
            {
                native.onValueChanged.AddListener(OnValueChanged);
            }

            private void OnValueChanged(bool newValue)
            {
                OnChanged.Invoke(new InputEvent.Args {Target = this, NewValue = newValue});
            }

            public override bool Value
            {
                get => ((Toggle) Native).isOn;
                set => ((Toggle) Native).isOn = value;
            }
        }

        private class SliderPercentGenericUnityInput : GenericUnityInput<percent>
        {
            private readonly bool _withinRange;

            public SliderPercentGenericUnityInput(Slider native, bool withinRange) : base(native)
            {
                _withinRange = withinRange;
                native.onValueChanged.AddListener(OnValueChanged);
            }

            private void OnValueChanged(float newValue)
            {
                OnChanged.Invoke(new InputEvent.Args {Target = this, NewValue = newValue});
            }

            public override percent Value
            {
                get => ((Slider) Native).value;
                set => ((Slider) Native).value = value;
            }
        }

        private class SliderFloatGenericUnityInput : GenericUnityInput<float>
        {
            public SliderFloatGenericUnityInput(Slider native) : base(native)
            {
                native.onValueChanged.AddListener(OnValueChanged);
            }

            private void OnValueChanged(float newValue)
            {
                OnChanged.Invoke(new InputEvent.Args {Target = this, NewValue = newValue});
            }

            public override float Value
            {
                get => ((Slider) Native).value;
                set => ((Slider) Native).value = value;
            }
        }
    }
}
