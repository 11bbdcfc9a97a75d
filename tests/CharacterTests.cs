/*
 * Exercises the runner's Character in scenes built inside Host.Load, then advances time with
 * Host.Frame or Host.Seconds and asserts on position, score, deaths, inventory and item effects.
 * Each test creates its runners, cars, pickups or police in the load callback and keeps them in
 * locals captured by the lambda. Alone switches a Player off so that only the test's calls steer
 * its Character. Armed gives a runner chosen item prefabs by index, along with the car prefab. The
 * expected numbers come from the example scene's speeds, lane spacing of 5 units and timings, so
 * changing those values changes these expectations.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using Jallatia.Autobahn.Steam;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Tests.Build;

namespace Tests
{
    /// <summary>The runner's Character: running, lanes, jumps, deaths and items.</summary>
    public class CharacterTests
    {
        /// <summary>The runner's Character, its Player switched off so that the test steers it alone.</summary>
        private static Character Alone(Player player)
        {
            player.enabled = false;
            return player.Character;
        }

        [Fact]
        public void RunnerRunsScoresAndSwitchesOneLaneAtATime()
        {
            Character runner = null;
            // Objects must be created inside the Load callback so they belong to the loaded scene;
            // the captured local is read once loading returns.
            Host.Load(() => runner = Alone(RunnerOnRoad()));
            var scored = 0;
            // Summing every score event lets the total be compared with Score, which checks that
            // each point awarded was also announced.
            runner.OnScore.AddListener(points => scored += points);
            Host.Seconds(1);
            // After one second the runner is expected at z = 16, compared with precision 0, so it
            // is rounded to a whole unit.
            Assert.Equal(16f, runner.transform.position.z, 0);
            // Score is one point per 5 units run: at z = 16 that is (int)(16 / 5) = 3.
            Assert.Equal((int) (runner.transform.position.z / 5), runner.Score);
            Assert.Equal(runner.Score, scored);

            // Two switch requests are made back to back, yet the assertion below expects lane 1 at
            // x = 5, so the second request does not carry the runner a second lane.
            runner.SwitchLane(1);
            runner.SwitchLane(1);
            // Slowing with -1 is expected to leave the absolute speed 1.5 below the expected
            // speed.
            runner.MoveFasterSlowDown(-1);
            Host.Seconds(1);
            Assert.Equal((1, 5f), (runner.GetCurrentLane(), runner.transform.position.x));
            Assert.Equal(runner.CurrentExpectedSpeed - 1.5f, runner.CurrentAbsoluteSpeed);
        }

        [Fact]
        public void RunnerJumpsOnlyFromTheGround()
        {
            Character grounded = null, overTheEdge = null;
            Host.Load(() =>
            {
                grounded = RunnerOnRoad().Character;
                // This runner starts at x = 50, away from the road, and is expected to stay at its
                // start height of 1 after trying to jump.
                overTheEdge = AutobahnScene.Runner(new Vector3(50, 1, 0)).Character;
            });
            Host.Frame();
            grounded.Jump();
            overTheEdge.Jump();
            Host.Seconds(0.2f);
            // After 0.2 s the grounded runner must be in the air, between 1.5 and 4 units up,
            // while the other stays at exactly y = 1.
            Assert.InRange(grounded.transform.position.y, 1.5f, 4f);
            Assert.False(grounded.IsGrounded());
            Assert.Equal(1f, overTheEdge.transform.position.y);
        }

        [Fact]
        public void RunnerDiesOnCarsUnlessBoostedOnPoliceAndOffTheMapAndItsDeathIsCounted()
        {
            Character hit = null, boosted = null, caught = null, fallen = null;
            Host.Load(() =>
            {
                hit = RunnerOnRoad().Character;
                // Only this runner may grant achievements, so the death counter asserted at the
                // end is 1 although three runners die.
                hit.CanGrantAchievements = true;
                // The boosted runner has its own parked car in lane x = 10 and is expected to
                // survive it because of Boost.
                boosted = AutobahnScene.Runner(new Vector3(10, 1, 0)).Character;
                // The caught runner is steered only by the test and is slowed below, so the police
                // car placed 6 units behind it can catch up.
                caught = Alone(AutobahnScene.Runner(new Vector3(-10, 1, 0)));
                // Starting below the road at y = -1, this runner is expected to be dead by the
                // first check.
                fallen = AutobahnScene.Runner(new Vector3(20, -1, 0)).Character;
                // One car prefab is parked twice: at z = 20 in the hit runner's lane and at z = 20
                // in the boosted runner's lane x = 10.
                var car = AutobahnScene.Car("Car", 0f);
                Parked(car, new Vector3(0, 0, 20));
                Parked(car, new Vector3(10, 0, 20));
                AutobahnScene.Police(caught, new Vector3(-10, 1, -6));
            });
            boosted.Boost(5f);
            caught.MoveFasterSlowDown(-1);
            float willDie = 0, died = 0;
            // Stamping Time.time in both handlers lets the test measure the delay between the
            // will-die and death events.
            hit.OnWillDie.AddListener(_ => willDie = Time.time);
            hit.OnDeath.AddListener(_ => died = Time.time);
            Host.Seconds(1.5f);
            Assert.True(hit.IsDead && fallen.IsDead);
            Assert.False(boosted.IsDead);
            // At 1.5 s the hit runner is already marked dead, but OnDeath has not fired, so died
            // is still 0.
            Assert.Equal(0f, died);
            Host.Seconds(3f);
            Assert.True(caught.IsDead);
            // The death event is expected 1.5 s after the will-die event, checked to one decimal.
            Assert.Equal(1.5f, died - willDie, 1);
            // A destroyed Unity object converts to false, so this checks that the hit runner's
            // object is gone after its death.
            Assert.False(hit);
            Assert.Equal(1, SteamAchievements.Instance.Deaths.Current);
            // The recorded highscore is expected to be 3.
            Assert.Equal(3, SteamAchievements.Instance.Highscore.Current);
        }

        [Fact]
        public void ItemsArePickedUpUntilFullThenSelectedPreparedAndCancelled()
        {
            Character runner = null;
            var pickups = new List<ItemPickup>();
            Host.Load(() =>
            {
                runner = RunnerOnRoad().Character;
                // With room for only two items, the third pickup on the road cannot be taken.
                runner.MaxItems = 2;
                var items = AutobahnScene.Items();
                // Pickups at z = 5, 10 and 15 carry items[1], items[2] and items[3], since z / 5
                // gives 1, 2 and 3.
                for (var z = 5; z <= 15; z += 5)
                    pickups.Add(AutobahnScene.Pickup(null, new Vector3(0, 0, z), new[] {items[z / 5]}));
            });
            var added = new List<Item>();
            runner.OnItemAdded.AddListener(added.Add);
            Host.Seconds(1.5f);
            // Only the first two pickups are taken, and Items holds them in pickup order.
            Assert.Equal(new[] {"Grenade(Clone)", "Plank(Clone)"}, runner.Items.Select(i => i.name));
            Assert.Equal(runner.Items, added);
            // A consumed pickup is destroyed and converts to false; the third, met with a full
            // inventory, is left in place.
            Assert.Equal(new[] {false, false, true}, pickups.Select(p => (bool) p));
            // Taking the first item marks the item pickup tutorial as finished.
            Assert.Contains("Item pickup", Settings.Instance.TutorialsFinished.Current);
            // The pickup left on the road is expected to have its hint's player detection set to
            // None.
            Assert.Equal(GameplayToggle.PlayerDetectionType.None, pickups[2].Hint.PlayerDetection);

            // Moving the selection by -1 from index 0 wraps to the last index, 1, in a two-item
            // list.
            runner.ChangeItemSelection(-1);
            Assert.Equal(1, runner.GetSelectedItemIndex());
            runner.PrepareUsingItem();
            var aim = runner.Items[1].transform.Find("Aim").gameObject;
            Assert.True(runner.PreparingItemUsage && aim.activeSelf);
            // While an item is being prepared, a selection change is expected to leave the index
            // at 1.
            runner.ChangeItemSelection(1);
            Assert.Equal(1, runner.GetSelectedItemIndex());
            runner.CancelUsingItem();
            Assert.False(runner.PreparingItemUsage || aim.activeSelf);
            // After cancelling, selection works again, and +1 from the last index wraps to 0.
            runner.ChangeItemSelection(1);
            Assert.Equal(0, runner.GetSelectedItemIndex());
        }

        /// <summary>A runner that starts with the item prefabs given and the car prefab.</summary>
        private static (Character, Vehicle) Armed(params int[] items)
        {
            var runner = RunnerOnRoad().Character;
            var all = AutobahnScene.Items();
            // Prefabs are looked up by index, so Armed(2, 1) gives the list items[2] then
            // items[1].
            runner.Items = items.Select(i => all[i]).ToList();
            return (runner, AutobahnScene.Car("Car", 0f));
        }

        [Fact]
        public void GrenadeAndPlankStrikeTheCarsInTheirLanes()
        {
            Character runner = null;
            Vehicle near = null, alsoNear = null, far = null, thrown = null;
            Host.Load(() =>
            {
                var (character, car) = Armed(2, 1);
                runner = character;
                (near, alsoNear, far) = (Parked(car, new Vector3(5, 0, 30)), Parked(car, new Vector3(5, 0, 36)), Parked(car, new Vector3(0, 0, 80)));
                thrown = Parked(car, new Vector3(-5, 0, 30));
            });
            runner.PrepareUsingItem();
            // This use targets lane 1, where the two near cars stand; the next one targets lane
            // -1.
            runner.ConfirmUsingItemWithLaneTarget(1);
            runner.PrepareUsingItem();
            runner.ConfirmUsingItemWithLaneTarget(-1);
            // Both items leave the inventory as soon as their use is confirmed, before any time
            // passes.
            Assert.Empty(runner.Items);
            Host.Seconds(2f);
            // Both cars in lane 1 are destroyed, while the far car in the runner's lane survives
            // beside a grenade explosion object.
            Assert.False(near || alsoNear);
            Assert.True(far && AutobahnScene.Find<Transform>("Grenade explosion"));
            // The car in lane -1 is not destroyed but broken down, with its rigidbody freed of all
            // constraints.
            Assert.True(thrown.BrokenDown);
            Assert.Equal(RigidbodyConstraints.None, thrown.Body.constraints);
        }

        [Fact]
        public void TruckerRadioTruckCatchesUpInItsLaneThenTakesTheRoad()
        {
            Character runner = null;
            Vehicle inTheWay = null;
            Host.Load(() =>
            {
                var (character, car) = Armed(3);
                runner = character;
                // A Road section is added so the truck has a road to take once it has caught up.
                Object.Instantiate(AutobahnScene.Section("Road"));
                inTheWay = Parked(car, new Vector3(5, 0, 36));
            });
            runner.PrepareUsingItem();
            runner.ConfirmUsingItemWithLaneTarget(1);
            var truck = Object.FindObjectOfType<TruckerRadioTruck>();
            // The truck appears in the targeted lane at x = 5, at z = -19, behind the runner.
            Assert.Equal((5f, -19f), (truck.transform.position.x, truck.transform.position.z));
            Host.Seconds(3f);
            // Within three seconds the car parked in that lane at z = 36 has been destroyed.
            Assert.False(inTheWay);
            // Afterwards the truck steers by driving points again, and its current point lies in
            // lane x = 5.
            Assert.False(truck.DisableDrivingPointSteering);
            Assert.Equal(5f, truck.CurrentDrivingPoint.transform.position.x);
        }

        [Fact]
        public void EnergyDrinkBoostsAndItsShieldThrowsCarsUntilTheBoostEnds()
        {
            Character runner = null;
            Vehicle car = null;
            Host.Load(() =>
            {
                var (character, prefab) = Armed(0);
                runner = character;
                // Achievements are enabled so the car destroyed by the boost is counted below.
                runner.CanGrantAchievements = true;
                car = Parked(prefab, new Vector3(0, 0, 25));
            });
            runner.PrepareUsingItem();
            runner.ConfirmUsingItemWithoutTarget();
            Assert.True(runner.IsBoosted);
            // Confirming the energy drink is expected to add 21 to the absolute speed at once.
            Assert.Equal(runner.CurrentExpectedSpeed + 21f, runner.CurrentAbsoluteSpeed);
            Host.Seconds(1.5f);
            // Find returns null when no child has that name, so these checks see the shield during
            // the boost and its absence afterwards.
            Assert.True(runner.transform.Find("Shield(Clone)"));
            Assert.True(car.BrokenDown && !runner.IsDead);
            Assert.Equal(1, SteamAchievements.Instance.VehiclesDestroyedByBoost.Current);
            // Six more seconds, 7.5 in all, is enough for the boost and its shield to have ended.
            Host.Seconds(6f);
            Assert.False(runner.IsBoosted);
            Assert.False(runner.transform.Find("Shield(Clone)"));
        }
    }
}
