// Stand-in for the Unity engine: the UI components (UnityEngine.UI, UnityEngine.EventSystems and
// TextMeshPro's texts), keeping their values and firing their events; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}

namespace UnityEngine.UI
{
    using EventSystems;

    public enum CanvasUpdate
    {
        Prelayout,
        Layout,
        PostLayout,
        PreRender,
        LatePreRender
    }

    public class Graphic : UIBehaviour
    {
        public RectTransform rectTransform => (RectTransform) transform;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        public float pixelsPerUnitMultiplier = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick;
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged;

        /// <summary>A change fires onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// Changing minValue or maxValue here leaves value as it is, unlike Unity, which clamps the
        /// value again and may fire onValueChanged.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged;

        /// <summary>Kept between minValue and maxValue; a change fires onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// A plain field here with no clamping, unlike Unity's Scrollbar.size, which keeps itself
        /// between 0 and 1.
        /// </summary>
        public float size = 0.2f;
    }

    /// <summary>Sizes its scrollbars' handles by how much of the content the viewport shows.</summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public Scrollbar verticalScrollbar;
        public Scrollbar horizontalScrollbar;

        protected virtual void LateUpdate() => UpdateScrollbars();

        public virtual void Rebuild(CanvasUpdate executing) => UpdateScrollbars();

        private void UpdateScrollbars()
        {
            if (!content || !viewport)
                return;
            if (verticalScrollbar)
                verticalScrollbar.size = Mathf.Clamp01(viewport.rect.height / content.rect.height);
            if (horizontalScrollbar)
                horizontalScrollbar.size = Mathf.Clamp01(viewport.rect.width / content.rect.width);
        }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;

        /// <summary>Half the font size a character wide, one font size high.</summary>
        public Vector2 GetPreferredValues(string value) => new Vector2(value.Length * fontSize * 0.5f, fontSize);
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
