using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Objects as a level designer places them.</summary>
    public static class Build
    {
        public static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, was {actual}");

        public static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

        /// <summary>A component on an object with a Rigidbody and a unit box, at that position.</summary>
        public static T Body<T>(string name, Vector3 position) where T : Component
        {
            var component = Add<T>(name);
            component.gameObject.AddComponent<Rigidbody>();
            component.gameObject.AddComponent<BoxCollider>();
            component.transform.position = position;
            return component;
        }
    }
}
