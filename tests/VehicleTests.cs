/*
 * Drives the vehicle and steering code through short simulated runs: each test builds its scene
 * inside Host.Load, advances time with Host.Seconds, then checks the resulting state. Because the
 * references are assigned inside the load callback, the locals start as null. Road joins two
 * copies of a section end to end and links them both ways, so a car can leave one section and
 * enter the next.
 */
using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Steering;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Tests.Build;

namespace Tests
{
    /// <summary>Traffic on the driving points of the example's sections.</summary>
    public class VehicleTests
    {
        /// <summary>
        /// Exposes the protected steering behaviours so the test can call them directly.
        /// </summary>
        private class Agent : SteeringAgent
        {
            public Vector3 Flee(Vector3 from) => FleeBehaviour(from);
            public Vector3 Pursue(SteeringAgent target) => PursueBehaviour(target);
            public Vector3 Evade(SteeringAgent from) => EvadeBehaviour(from);
        }

        [Fact]
        public void SteeringFleesAndEvadesAtItsSpeedAndPursuesAheadOfTheTarget()
        {
            Agent agent = null, target = null;
            Host.Load(() => (agent, target) = (Add<Agent>("agent"), Add<Agent>("target")));
            (target.transform.position, agent.Speed) = (new Vector3(10, 0, 0), 10f);
            (agent.Body.velocity, target.Body.velocity) = (new Vector3(1, 0, 0), new Vector3(0, 0, 5));
            var velocity = agent.Body.velocity;
            // With speed 10, fleeing the point (0,0,-5) wants the velocity (0,0,10). The result
            // only matches once the current velocity is added back, so each behaviour returns the
            // change from the current velocity rather than the full velocity.
            Near(new Vector3(0, 0, 10), velocity + agent.Flee(new Vector3(0, 0, -5)));
            // The aimed point (10,0,5) is the target's position (10,0,0) plus one second of its
            // velocity (0,0,5), scaled to the agent's speed of 10; evading wants exactly the
            // opposite.
            Near(new Vector3(10, 0, 5).normalized * 10, velocity + agent.Pursue(target));
            Near(new Vector3(10, 0, 5).normalized * -10, velocity + agent.Evade(target));
        }

        /// <summary>Two copies of a section prefab, one after the other and linked both ways.</summary>
        private static (Section, Section) Road(Section prefab)
        {
            var first = Object.Instantiate(prefab);
            // Placing the copy at z equal to Length puts its start where the first copy ends.
            var second = Object.Instantiate(prefab, new Vector3(0, 0, prefab.Length), Quaternion.identity);
            (first.NextSection, second.PreviousSection) = (second, first);
            return (first, second);
        }

        [Fact]
        public void CarCrossesIntoTheNextSectionAndBlinksToChangeLanes()
        {
            Vehicle car = null;
            Section second = null;
            Host.Load(() =>
            {
                AutobahnScene.News();
                var prefab = AutobahnScene.Section("Road");
                var points = prefab.GetComponentsInChildren<DrivingPoint>();
                // Routes the prefab's fifth driving point to its ninth; the blinker assertions
                // below rely on this route change.
                points[4].NextDrivingPoints = new[] {points[8]};
                car = AutobahnScene.PlaceCar(prefab, AutobahnScene.Car("Car", 10f), 1, 0);
                (_, second) = Road(prefab);
                // Replaces the reference PlaceCar returned with a Vehicle found in the scene once
                // both copies exist.
                car = Object.FindObjectOfType<Vehicle>();
            });
            Host.Seconds(3.5f);
            Assert.True(car.RightBlinkers[0].Blinking);
            Assert.False(car.LeftBlinkers[0].Blinking);
            var light = car.RightBlinkers[0].Light;
            var wasOn = light.enabled;
            Host.Seconds(0.5f);
            // The light's state differs half a second later, which shows that the blinker toggles.
            Assert.NotEqual(wasOn, light.enabled);
            Host.Seconds(3f);
            Assert.Same(second, car.CurrentSection);
            // With precision 0 the values are compared after rounding, so the car must end near x
            // 5 on the second section.
            Assert.Equal(5f, car.transform.position.x, 0);
        }

        [Fact]
        public void CarSlowsBehindASlowerOneAndHonksAtWhatIsRightInFront()
        {
            Vehicle follower = null, honker = null;
            Host.Load(() =>
            {
                AutobahnScene.News();
                var prefab = AutobahnScene.Section("Road");
                AutobahnScene.PlaceCar(prefab, AutobahnScene.Car("Fast car", 10f), 1, 0);
                AutobahnScene.PlaceCar(prefab, AutobahnScene.Car("Slow car", 2f), 1, 1);
                Road(prefab);
                follower = AutobahnScene.Find<Vehicle>("Fast car");
                honker = Parked(AutobahnScene.Car("Honker", 0f), new Vector3(20, 0, 0));
                var blocking = AutobahnScene.Runner(new Vector3(20, 1, 4));
                // With its Character disabled, the runner stands still at (20,1,4), right in front
                // of the honker at (20,0,0).
                blocking.Character.enabled = false;
            });
            Host.Seconds(0.2f);
            Assert.True(honker.Horn.GetComponent<AudioSource>().isPlaying);
            // While the horn is already sounding, a further TryHonk returns false.
            Assert.False(honker.Horn.TryHonk());
            Host.Seconds(3f);
            // After about three seconds the fast car has dropped to the slow car's speed of 2.
            Assert.Equal(2f, follower.Speed, 0);
        }

        [Fact]
        public void PloppedWheelBreaksItsCarDownAndStaggersARunnerAndCarsExplodeWhenTheyCollide()
        {
            Vehicle car = null, crashing = null, crashed = null;
            Wheel wheel = null;
            Character runner = null;
            Host.Load(() =>
            {
                AutobahnScene.News();
                runner = AutobahnScene.Runner(new Vector3(-0.8f, 1, -6)).Character;
                // Disabling the Character keeps the runner standing at (-0.8,1,-6), in the path
                // the wheel is sent along.
                runner.enabled = false;
                var prefab = AutobahnScene.Car("Car", 0f);
                car = Parked(prefab, Vector3.zero);
                wheel = car.GetComponentInChildren<Wheel>();
                crashing = Parked(prefab, new Vector3(20, 0, 0));
                // These two parked cars are only 3 apart on z at x 20, close enough to collide.
                crashed = Parked(prefab, new Vector3(20, 0, 3));
            });
            wheel.ForcePlop();
            Assert.True(car.BrokenDown && wheel.IsPlopped);
            Assert.Equal(LayerMask.NameToLayer("AutobahnBrokenVehicle"), car.gameObject.layer);
            Assert.Null(wheel.transform.parent);
            // A plopped wheel is detached, gets its own Rigidbody, and the car gains a
            // ParticleSystem.
            Assert.True(wheel.GetComponent<Rigidbody>() && car.GetComponentInChildren<ParticleSystem>());
            Assert.True(car.LeftBlinkers[0].Blinking && car.RightBlinkers[0].Blinking);
            // At 20 units per second towards negative z, the wheel covers 10 units in the half
            // second below, far enough to reach the runner at z -6.
            wheel.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -20);
            Host.Seconds(0.5f);
            Assert.True(runner.IsStaggered);
            // A staggered runner moves 1 below its expected speed.
            Assert.Equal(runner.CurrentExpectedSpeed - 1f, runner.CurrentAbsoluteSpeed);
            // Unity's bool conversion is false for destroyed objects, so both colliding cars have
            // been removed.
            Assert.False(crashing || crashed);
            Assert.Equal(3, Object.FindObjectsOfType<ParticleSystem>().Length);
            Host.Seconds(3f);
            // Three seconds on, the broken-down car's body is no longer constrained.
            Assert.Equal(RigidbodyConstraints.None, car.Body.constraints);
        }
    }
}
