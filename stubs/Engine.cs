// Stand-in for the Unity engine: the scene's bookkeeping, the script messages and the frame loop
// that the host drives through UnityStandIn.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal static readonly List<Object> PendingDestroys = new List<Object>();
        internal static bool Loading;
        private static double _fixedTimeLeft;
        private static readonly Dictionary<(Type, string, Type), MethodInfo> Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static IEnumerable<GameObject> SceneObjects() => All.Where(g => !g.Destroyed && g.scene.IsValid()).ToList();

        /// <summary>
        /// Brings the messages of the objects under <paramref name="go"/> up to date: Awake and OnEnable for
        /// what has become active, OnDisable for what has stopped being active.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (Loading)
                return;
            foreach (var t in go.transform.Subtree())
            {
                var g = t.gameObject;
                if (g.Live)
                {
                    var wasActive = g.WasActive;
                    g.WasActive = true;
                    foreach (var c in g.Components.ToList())
                    {
                        if (!c.Awoken)
                        {
                            c.Awoken = true;
                            Send(c, "Awake");
                            if (c.IsEnabled && g.Live)
                                Send(c, "OnEnable");
                        }
                        else if (!wasActive && c.IsEnabled)
                            Send(c, "OnEnable");
                    }
                }
                else if (g.WasActive)
                {
                    g.WasActive = false;
                    foreach (var c in g.Components.ToList().Where(c => c.Awoken && c.IsEnabled))
                        Send(c, "OnDisable");
                }
            }
        }

        /// <summary>
        /// Calls the method of that name, found on the most-derived type first, public or not; an exception
        /// is logged and the frame goes on, as in Unity.
        /// </summary>
        internal static void Send(Component c, string message, object argument = null)
        {
            var argumentType = argument?.GetType();
            var key = (c.GetType(), message, argumentType);
            if (!Methods.TryGetValue(key, out var method))
            {
                var types = argumentType == null ? Type.EmptyTypes : new[] {argumentType};
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                Methods[key] = method;
            }

            try
            {
                method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, argument == null ? null : new[] {argument}, null);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("{0} in {1}.{2}: {3}", e.GetType().Name, c, message, e);
            }
        }

        private static IEnumerable<Component> LiveComponents() =>
            SceneObjects().Where(g => g.Live).SelectMany(g => g.Components).Where(c => c.IsEnabled).ToList();

        private static void Each(string message)
        {
            foreach (var c in LiveComponents())
            {
                if (!c.Destroyed && c.gameObject.Live && c.IsEnabled)
                {
                    StartOnce(c);
                    Send(c, message);
                }
            }
        }

        private static void StartOnce(Component c)
        {
            if (c.Started || !c.Awoken)
                return;
            c.Started = true;
            Send(c, "Start");
        }

        internal static void Frame(float frameLength)
        {
            var dt = frameLength * Time.timeScale;
            foreach (var c in LiveComponents())
                StartOnce(c);
            // Time.time moves to the frame's value before the fixed steps and keeps it inside
            // them, whereas Unity reports Time.fixedTime while FixedUpdate runs.
            Time.time += dt;
            _fixedTimeLeft += dt;
            // Unlike Unity, no Time.maximumDeltaTime cap applies here, so one long frame runs as
            // many FixedUpdate and physics steps as the accumulated time allows.
            while (_fixedTimeLeft >= Time.fixedDeltaTime - 1e-6 && dt > 0)
            {
                _fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }

            Time.deltaTime = dt;
            Each("Update");
            Each("LateUpdate");
            Input.EndFrame();
            FlushDestroys();
            if (SceneManager.Pending is { } index)
                LoadScene(index);
        }

        private static void FlushDestroys()
        {
            while (PendingDestroys.Count > 0)
            {
                var obj = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                if (!obj.Destroyed)
                    DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            var components = obj is GameObject go
                ? go.transform.Subtree().SelectMany(t => t.gameObject.Components).ToList()
                : new List<Component> {(Component) obj};
            foreach (var c in components.Where(c => c.Awoken && c.IsEnabled && c.gameObject.Live))
                Send(c, "OnDisable");
            foreach (var c in components.Where(c => c.Awoken && c.gameObject.scene.IsValid()))
                Send(c, "OnDestroy");
            foreach (var c in components)
                c.Destroyed = true;
            if (obj is GameObject root)
            {
                foreach (var t in root.transform.Subtree())
                {
                    t.gameObject.Destroyed = true;
                    All.Remove(t.gameObject);
                }

                root.transform.SetParentQuietly(null, false);
            }
            else
                ((Component) obj).gameObject.Components.Remove((Component) obj);
        }

        /// <summary>Destroys the scene's objects now and builds the scene registered for that index.</summary>
        internal static void LoadScene(int index)
        {
            SceneManager.Pending = null;
            foreach (var go in SceneObjects().Where(g => g.transform.parent is null))
                DestroyNow(go);
            SceneManager.Active = new Scene(index);
            Loading = true;
            try
            {
                UnityStandIn.Host.Scenes[index]();
            }
            finally
            {
                Loading = false;
            }

            foreach (var go in SceneObjects().Where(g => g.transform.parent is null))
                Refresh(go);
        }

        internal static void Reset()
        {
            foreach (var go in All.Where(g => g.transform.parent is null).ToList())
                DestroyNow(go);
            PendingDestroys.Clear();
            SceneManager.Pending = null;
            _fixedTimeLeft = 0;
            Time.time = 0;
            Time.timeScale = 1;
            Physics.Contacts.Clear();
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject) (Object) original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var go in map.Values.OfType<GameObject>())
                go.IsAsset = false;
            foreach (var (from, to) in map.Where(p => p.Key is Component).ToList())
                SerializedFields.CopyFields(from, to, map);
            clone.transform.SetParentQuietly(parent, false);
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.rotation = rotation.Value;
            Refresh(clone);
            return (T) map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, true) {layer = source.layer};
            if (!source.activeSelf)
                clone.SetActive(false);
            map[source] = clone;
            foreach (var component in source.Components)
                map[component] = component is Transform && component.GetType() == typeof(Transform)
                    ? clone.transform
                    : clone.AddComponentRaw(component.GetType());
            for (var i = 0; i < source.transform.childCount; i++)
                CloneTree(source.transform.GetChild(i).gameObject, map).transform.SetParentQuietly(clone.transform, false);
            return clone;
        }
    }
}
