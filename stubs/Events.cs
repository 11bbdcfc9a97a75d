// Stand-in for the Unity engine: UnityEvent with the persistent listeners that the inspector sets
// (serialized, so Instantiate copies and retargets them) and the runtime ones of AddListener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Persistent listeners first, as Unity calls them; a method without parameters gets none.</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToList())
            {
                if (!call.Target)
                    continue;
                var method = call.Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == call.MethodName).OrderByDescending(m => m.GetParameters().Length)
                    .First(m => m.GetParameters().Length <= args.Length);
                method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            foreach (var listener in _listeners.ToList())
                listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] {arg0});
            foreach (var listener in _listeners.ToList())
                listener(arg0);
        }
    }
}
