using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Tests
{
    /// <summary>Objects as a level designer places them, mostly the example scene's own parts.</summary>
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

        /// <summary>The stats, a long strip of ground 30 wide, and the runner on it.</summary>
        public static Player RunnerOnRoad(float x = 0f)
        {
            AutobahnScene.News();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            (ground.size, ground.center) = (new Vector3(30, 1, 2000), new Vector3(0, -0.5f, 900));
            return AutobahnScene.Runner(new Vector3(x, 1, 0));
        }

        public static Vehicle Parked(Vehicle prefab, Vector3 position)
        {
            var car = Object.Instantiate(prefab, position, Quaternion.identity);
            car.DisableDrivingPointSteering = true;
            return car;
        }

        /// <summary>The example's whole scene after its first frame.</summary>
        public static void Game()
        {
            Host.Load(AutobahnScene.Build);
            Host.Frame();
        }

        public static void Click(string name)
        {
            AutobahnScene.Find<Button>(name).onClick.Invoke();
            Host.Frame();
        }

        public static string Text(string name) => AutobahnScene.Find<Transform>(name).GetComponentInChildren<TMP_Text>().text;
    }
}
