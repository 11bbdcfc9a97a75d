// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// attributes that scripts put on them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public override string ToString() => $"{name} ({GetType().FullName})";

        private static bool IsNull(Object o) => o is null || o.Destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Engine.Instantiate(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object => Engine.Instantiate(original, parent, position, rotation);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Engine.PendingDestroys.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset;
        internal bool WasActive;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            Components.Add(transform = new Transform());
            transform.GameObjectInternal = this;
            Engine.All.Add(this);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>The active scene for scene objects; an invalid scene for prefab assets.</summary>
        public Scene scene => transform.root.gameObject.IsAsset ? default : SceneManager.GetActiveScene();

        internal bool Live => !Destroyed && activeInHierarchy && scene.IsValid();

        public void SetActive(bool value)
        {
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        /// <summary>Adds the required components first; an active scene object gets Awake and OnEnable.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!GetComponent(require.m_Type0))
                    AddComponent(require.m_Type0);
            var component = AddComponentRaw(type);
            SerializedFields.ApplyDefaults(component, 0);
            Engine.Refresh(this);
            return component;
        }

        internal Component AddComponentRaw(Type type)
        {
            var component = (Component) Activator.CreateInstance(type, true);
            component.GameObjectInternal = this;
            if (component is Transform replacement)
            {
                replacement.CopyPlacement(transform);
                Components[0] = transform = replacement;
            }
            else
                Components.Add(component);

            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => type == null ? null : Components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Subtree()
            .Where(t => includeInactive || t.gameObject.activeInHierarchy)
            .SelectMany(t => t.gameObject.Components.OfType<T>()).ToArray();

        /// <summary>
        /// Inactive parents are searched too, unlike Unity, where GetComponentInParent without
        /// includeInactive returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is { } found)
                    return found;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject GameObjectInternal;
        internal bool Awoken;
        internal bool Started;

        public GameObject gameObject => GameObjectInternal;
        public Transform transform => GameObjectInternal.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (gameObject.Live && Awoken)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal override bool IsEnabled => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped here, unlike Unity's RangeAttribute, which keeps them as its
        /// public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only one required type is held and only the one-type constructor exists, while Unity's
        /// RequireComponent also takes a second and third type.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped, unlike Unity, which keeps it in the attribute's oldName
        /// property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
