/*
 * Feeds keys, scroll and mouse through Host to a runner's Player and checks their effect on its
 * Character. D switches lane, W changes speed and Space jumps. The scroll wheel moves the item
 * selection, and a setting reverses its direction. Holding Mouse0 aims an item at a lane offset
 * that A or the left arrow shifts, and releasing throws it. The test ends by forcing a death and
 * checking the score saved to PlayerPrefs.
 */
using System.Collections.Generic;
using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.ItemSystem;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Tests.Build;

namespace Tests
{
    /// <summary>The runner's controls, fed through the stand-in's Input.</summary>
    public class PlayerTests
    {
        [Fact]
        public void KeysSteerTheRunnerTheWheelSelectsAndTheMouseAimsAndThrows()
        {
            Player player = null;
            Vehicle target = null;
            Host.Load(() =>
            {
                player = RunnerOnRoad();
                var items = AutobahnScene.Items();
                player.Character.Items = new List<Item> {items[2], items[1]};
                target = Parked(AutobahnScene.Car("Car", 0f), new Vector3(0, 0, 40));
            });
            var runner = player.Character;
            Host.Press(KeyCode.D);
            Host.KeyDown(KeyCode.W);
            Host.Seconds(0.5f);
            Assert.Equal(1, runner.GetCurrentLane());
            // Holding W is expected to add 1.5 to the speed; after it is released and the runner
            // jumps, the difference is 1.
            Assert.Equal(runner.CurrentExpectedSpeed + 1.5f, runner.CurrentAbsoluteSpeed);
            Host.KeyUp(KeyCode.W);
            Host.Press(KeyCode.Space);
            Assert.Equal(runner.CurrentExpectedSpeed + 1f, runner.CurrentAbsoluteSpeed);
            Assert.False(runner.IsGrounded());

            Host.Scroll(-1);
            Host.Frame();
            Assert.Equal(1, runner.GetSelectedItemIndex());
            // With the inverted direction set, the same -1 scroll moves the selection the other
            // way, wrapping from 1 back to 0.
            Settings.Instance.InvertItemScrollDirection.Current = true;
            Host.Scroll(-1);
            Host.Frame();
            Assert.Equal(0, runner.GetSelectedItemIndex());

            var aims = new List<int>();
            player.ItemLaneOffsetChanged.AddListener(aims.Add);
            Host.KeyDown(KeyCode.Mouse0);
            Host.Frame();
            // Holding Mouse0 starts aiming at offset 0, the runner's own lane.
            Assert.Equal(0, player.ItemUsageTarget);
            Host.Press(KeyCode.A);
            Host.Press(KeyCode.LeftArrow);
            Host.KeyUp(KeyCode.Mouse0);
            Host.Frame();
            // A and the left arrow pressed while aiming produce a single aim change to -1, and the
            // runner stays in lane 1.
            Assert.Equal(new[] {-1}, aims);
            Assert.Null(player.ItemUsageTarget);
            Assert.Equal((1, "Plank(Clone)"), (runner.GetCurrentLane(), runner.Items[0].name));
            Host.Seconds(1.5f);
            // The car at x = 0, one lane left of the runner, is destroyed 1.5 s after the throw.
            Assert.False(target);

            runner.ForceDeath(Character.DeathCause.Generic);
            Host.Seconds(1.6f);
            // 1.6 s after the forced death the score has been saved under Score/Main.
            Assert.Equal(runner.Score, PlayerPrefs.GetInt("Score/Main"));
        }
    }
}
