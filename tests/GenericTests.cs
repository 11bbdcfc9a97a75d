/*
 * Tests each generic component in a scene of its own. Load builds the scene from bare GameObjects
 * and sets the component's fields. Host then drives frames or seconds before the test asserts on
 * transforms, states and events. The assembly attribute turns off xUnit's parallel runs, because
 * every test drives the one static Host and its global time. The expected numbers follow from the
 * values set in each Load callback, as traced next to them.
 */
using System;
using System.Collections.Generic;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.Generic.Extensions;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Tests.Build;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The generic components, each in a scene of its own run by the stand-in's frames.</summary>
    public class GenericTests
    {
        [Fact]
        public void GameplayToggleFlipsItsItemsAndFollowsTheCameraInAndOut()
        {
            GameplayToggle toggle = null;
            GameObject shown = null;
            Light light = null;
            Renderer mesh = null;
            Transform camera = null;
            Host.Load(() =>
            {
                toggle = Add<GameplayToggle>("toggle");
                // A trigger collider gives the toggle a volume in which to detect the camera
                // entering and leaving.
                toggle.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                shown = new GameObject("shown");
                light = Add<Light>("light");
                mesh = Add<MeshRenderer>("mesh");
                (toggle.GameObjects, toggle.Behaviours, toggle.Renderers) = (new[] {shown}, new Behaviour[] {light}, new Renderer[] {mesh});
                toggle.PlayerDetection = GameplayToggle.PlayerDetectionType.Camera;
                // Disable as the initial action turns the object, light and renderer off at load,
                // which the first assertion checks.
                toggle.ActionInitial = GameplayToggle.Action.Disable;
                toggle.ActionOnPlayerEnter = GameplayToggle.Action.Enable;
                // Exit toggles rather than disables, so because the state is on when the camera
                // leaves, it turns off.
                toggle.ActionOnPlayerExit = GameplayToggle.Action.Toggle;
                // The camera starts at z = -5, outside the toggle's default unit box around the
                // origin.
                camera = Body<Camera>("camera", new Vector3(0, 0, -5)).transform;
            });
            var changes = new List<bool>();
            toggle.OnChanged.AddListener(changes.Add);
            Assert.False(toggle.State || shown.activeSelf || light.enabled || mesh.enabled);

            // Setting false while already false reports no change, so the list below holds only
            // the enter and exit changes.
            toggle.Set(false);
            camera.position = Vector3.zero;
            Host.Frames(2);
            Assert.True(toggle.State && shown.activeSelf && light.enabled && mesh.enabled);
            camera.position = new Vector3(0, 0, 5);
            Host.Frames(2);
            // Exactly two changes are reported: true when the camera entered and false when it
            // left.
            Assert.Equal(new[] {true, false}, changes);
            // A value outside the Action members is rejected with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => toggle.Perform((GameplayToggle.Action) 9));
        }

        [Fact]
        public void ReservationsKeepTheToggleOnUntilTheLastIsReleased()
        {
            GameplayToggleReservationManager manager = null;
            Host.Load(() =>
            {
                manager = Add<GameplayToggleReservationManager>("manager");
                manager.GameplayToggle = manager.gameObject.AddComponent<GameplayToggle>();
                // Performing the initial action leaves the toggle off while no reservation is
                // held.
                manager.PerformActionInitially = true;
            });
            Assert.False(manager.GameplayToggle.State);

            Assert.True(manager.Reserve("menu"));
            // Reserving a key that is already held returns false and adds nothing.
            Assert.False(manager.Reserve("menu"));
            Assert.True(manager.SetReservation("pause", true));
            // Releasing menu still leaves pause held, so the toggle stays on.
            Assert.True(manager.Unreserve("menu"));
            Assert.True(manager.GameplayToggle.State);
            Assert.True(manager.SetReservation("pause", false));
            // Once the last reservation is released the toggle turns off, and releasing a key that
            // is not held returns false.
            Assert.False(manager.GameplayToggle.State);
            Assert.False(manager.Unreserve("pause"));
        }

        [Fact]
        public void TimersFireOnceAfterTheirTimeOrOnEachLoop()
        {
            Host.Load(() => { });
            int after = 0, next = 0, loops = 0;
            TimerEvent.After(0.5f, () => after++);
            TimerEvent.NextUpdate(() => next++);
            // Unlike the static After and NextUpdate calls, a looping timer is a component whose
            // Time sets the period.
            var loop = Add<TimerEvent>("loop");
            loop.Time = 0.25f;
            loop.OnTimerElapsed.AddListener(() => loops++);

            Host.Frames(3);
            // After three frames the next-update callback has run exactly once and the 0.5 s timer
            // not yet.
            Assert.Equal((1, 0), (next, after));
            Host.Seconds(1.05f);
            // By 1.05 s the 0.25 s loop has fired four times (at 0.25, 0.5, 0.75 and 1.0), while
            // each one-shot callback has run only once.
            Assert.Equal((1, 1, 4), (next, after, loops));
        }

        [Fact]
        public void SplineFollowerTravelsItsSplineAndFastForwardsToTheEnd()
        {
            SplineFollower camera = null;
            SplineContainer game = null;
            Host.Load(() =>
            {
                var opening = Add<SplineContainer>("opening");
                opening.Knots = new[] {Vector3.zero, new Vector3(0, 0, 10)};
                game = Add<SplineContainer>("game");
                game.Knots = new[] {new Vector3(10, 0, 0), new Vector3(10, 0, 20)};
                var extensions = game.gameObject.AddComponent<SplineContainerFollowerExtensions>();
                // This speed, 0.25, becomes the follower's speed when it switches to this spline,
                // as asserted after ChangeSpline.
                extensions.Speed = 0.25f;
                extensions.FinishedLookTarget = new GameObject("look").transform;
                extensions.FinishedLookTarget.position = new Vector3(30, 0, 20);
                // Speed 0.5 on the opening spline from z = 0 to z = 10 is expected to reach z = 5
                // after one second, so speed here is spline progress per second: 0.5 × 10 = 5.
                camera = Add<SplineFollower>("camera");
                (camera.Spline, camera.Speed, camera.ToggleWhileFollowing) = (opening, 0.5f, Add<GameplayToggle>("skip"));
            });
            Host.Seconds(1);
            Assert.Equal(5f, camera.transform.position.z, 1);
            // The skip toggle is on while the camera is following.
            Assert.True(camera.ToggleWhileFollowing.State);

            camera.ChangeSpline(game);
            // Changing spline restarts progress at 0 and takes the extension's speed.
            Assert.Equal((0.25f, 0f), (camera.Speed, (float) camera.Progress));
            // Fast-forwarding puts the camera at the end, (10, 0, 20), facing the look target at
            // (30, 0, 20), that is along +x.
            camera.FastForward();
            Host.Frames(2);
            Near(new Vector3(10, 0, 20), camera.transform.position);
            Assert.Equal(1f, camera.transform.forward.x, 3);
            // Once the end is reached the follow toggle switches off.
            Assert.False(camera.ToggleWhileFollowing.State);
        }

        [Fact]
        public void TweenMovesAtItsSpeedFromTheOverriddenStart()
        {
            TweenPosition tween = null;
            Host.Load(() =>
            {
                // Speed 2 from the overridden start z = 2 toward z = 10 gives z = 4 after 1 s; the
                // 8 units take 4 s, so after 6 s in all it rests on the target.
                tween = Add<TweenPosition>("tween");
                (tween.Speed, tween.Target, tween.OverrideStart, tween.StartOverride) = (2f, new Vector3(0, 0, 10), true, new Vector3(0, 0, 2));
            });
            // The start override applies at load, before any time has passed.
            Assert.Equal(2f, tween.transform.position.z);
            Host.Seconds(1);
            Assert.Equal(4f, tween.transform.position.z, 2);
            Host.Seconds(5);
            Assert.Equal(10f, tween.transform.position.z);
        }

        [Fact]
        public void FollowTracksItsTargetWithAnOffsetExceptOnFixedAxes()
        {
            Follow follow = null;
            Host.Load(() =>
            {
                follow = Add<Follow>("camera");
                // Target (1, 2, 3) plus offset (0, 1, -5) gives (1, 3, -2), but y is fixed, so the
                // camera keeps its own y of 7 and ends at (1, 7, -2).
                follow.transform.position = new Vector3(0, 7, 0);
                (follow.Target, follow.Offset, follow.Fixed) = (new GameObject("runner").transform, new Vector3(0, 1, -5), new Unity.Mathematics.bool3(false, true, false));
                follow.Target.position = new Vector3(1, 2, 3);
            });
            Host.Frame();
            Near(new Vector3(1, 7, -2), follow.transform.position);
        }

        [Fact]
        public void HoverSwingsOnItsAxesSpinTurnsAndMoveDrifts()
        {
            Hover hover = null;
            Spin spin = null;
            Move move = null;
            Pulse pulse = null;
            Host.Load(() =>
            {
                hover = Add<Hover>("hover");
                hover.Directions = new Unity.Mathematics.bool3(false, true, false);
                // Spin at 90 degrees per second about y reaches 90 degrees after 1 s.
                spin = Add<Spin>("spin");
                (spin.Speed, spin.Directions) = (90f, new Unity.Mathematics.bool3(false, true, false));
                move = Add<Move>("move");
                move.DirectionMin = move.DirectionMax = new Vector3(1, 0, 0);
                // Turned 90 degrees about y, the local +x drift points along world -z, so one
                // second of drift ends at z = -1.
                move.transform.rotation = Quaternion.Euler(0, 90, 0);
                // Pulse scales between 1 and 3 by |sin t|: at 0.5 s, 1 + 2 × 0.479 ≈ 1.959.
                pulse = Add<Pulse>("pulse");
                (pulse.Min, pulse.Max) = (Vector3.one, Vector3.one * 3f);
            });
            Host.Seconds(0.5f);
            // Hover moves only on y, following sin t: at 0.5 s y ≈ 0.479, while x stays 0.
            Assert.Equal(Mathf.Sin(0.5f), hover.transform.position.y, 3);
            Assert.Equal(0f, hover.transform.position.x);
            Assert.Equal(1f + 2f * Mathf.Abs(Mathf.Sin(0.5f)), pulse.transform.localScale.x, 3);
            Host.Seconds(0.5f);
            Assert.Equal(90f, spin.transform.eulerAngles.y, 1);
            Assert.Equal(-1f, move.transform.position.z, 2);
        }

        [Fact]
        public void RandomPrefabKeepsOneChildOrNoneWithTheSameLook()
        {
            RandomPrefab some = null, none = null;
            Host.Load(() =>
            {
                some = Add<RandomPrefab>("some");
                // A NothingChance of 0 means one child always stays active; 1 on the other
                // component hides all three.
                some.NothingChance = 0f;
                // Uniform scale gives every child the same x and y, within 0.5 to 1.5.
                some.UniformScale = true;
                none = Add<RandomPrefab>("none");
                none.NothingChance = 1f;
                // The children are added in the same Load callback, after the components, and the
                // picks are checked straight after loading.
                foreach (var parent in new[] {some, none})
                    for (var i = 0; i < 3; i++)
                        new GameObject("child " + i).transform.SetParent(parent.transform);
            });
            var active = 0;
            for (var i = 0; i < 3; i++)
            {
                var child = some.transform.GetChild(i);
                active += child.gameObject.activeSelf ? 1 : 0;
                Assert.False(none.transform.GetChild(i).gameObject.activeSelf);
                Assert.Equal(some.transform.GetChild(0).localScale, child.localScale);
                Assert.Equal(child.localScale.x, child.localScale.y);
                Assert.InRange(child.localScale.x, 0.5f, 1.5f);
            }

            Assert.Equal(1, active);
        }

        [Fact]
        public void CircleLayouterPlacesOddCountsHalfAStepOn()
        {
            CircleLayouter layouter = null;
            Host.Load(() => layouter = Add<CircleLayouter>("icons"));
            // Relaying out with no children is expected to pass without error.
            layouter.Relayout();
            for (var i = 0; i < 3; i++)
                new GameObject("icon").transform.SetParent(layouter.transform);
            layouter.Radius = 2f;
            layouter.Relayout();
            // With three children at radius 2 the step is 120 degrees, and an odd count starts
            // half a step on at 60 degrees: (2 cos 60, 2 sin 60) = (1, √3); the next child, at 180
            // degrees, lands at (-2, 0).
            Near(new Vector3(1f, MathF.Sqrt(3f), 0f), layouter.transform.GetChild(0).localPosition);
            Near(new Vector3(-2f, 0f, 0f), layouter.transform.GetChild(1).localPosition);
        }

        [Fact]
        public void RepeatingImageTilesOneSpriteOverTheRectHeight()
        {
            Image image = null;
            Host.Load(() =>
            {
                image = Add<Image>("stripes");
                image.sprite = Host.Sprite("stripe", 16, 64);
                image.rectTransform.sizeDelta = new Vector2(100, 32);
                image.gameObject.AddComponent<RepeatingImage>().Image = image;
            });
            Host.Frame();
            // A 64-high sprite over a 32-high rect is tiled with a pixels-per-unit multiplier of
            // 64 / 32 = 2.
            Assert.Equal((Image.Type.Tiled, 2f), (image.type, image.pixelsPerUnitMultiplier));
        }

        [Fact]
        public void LayeredAudioReusesLayersThatHaveFinished()
        {
            LayeredAudioSource layers = null;
            Host.Load(() =>
            {
                var prefab = Host.Prefab("step");
                prefab.AddComponent<AudioSource>();
                prefab.AddComponent<AssignRandomClipToAudioSource>().Clips = new[] {Host.Clip("step", 1f)};
                layers = Add<LayeredAudioSource>("footsteps");
                layers.Prefab = prefab.GetComponent<AssignRandomClipToAudioSource>();
            });
            // The first layer is still playing its one-second clip, so a second request creates a
            // new layer under the source; after 1.1 s the first has finished and is handed out
            // again.
            var first = layers.GetOrCreate();
            Assert.True(first.Source.isPlaying);
            var second = layers.GetOrCreate();
            Assert.NotSame(first, second);
            Assert.Same(layers.transform, second.transform.parent);
            Host.Seconds(1.1f);
            Assert.Same(first, layers.GetOrCreate());
        }

        [Fact]
        public void DestroyAfterCountsFromItsOffset()
        {
            DestroyAfter destroy = null;
            Host.Load(() =>
            {
                // A lifetime of 1 s minus the 0.5 s offset leaves 0.5 s: the object is alive at
                // 0.4 s and gone by 0.6 s.
                destroy = Add<DestroyAfter>("smoke");
                (destroy.Seconds, destroy.Offset) = (1f, 0.5f);
            });
            Host.Seconds(0.4f);
            Assert.True(destroy);
            Host.Seconds(0.2f);
            Assert.False(destroy);
        }

        [Fact]
        public void ParticleRateRisesFromStartToEnd()
        {
            IncreaseSpawnParticleOverTime increase = null;
            Host.Load(() =>
            {
                // With multiplier 1 the rate rises one per second from 2: it is 2 after the first
                // frame, 4 after 2 s, and held at 5 after 4 s.
                increase = Add<IncreaseSpawnParticleOverTime>("fire");
                (increase.StartRateOverTime, increase.EndRateOverTime, increase.RateMultiplier) = (2, 5, 1f);
                increase.ParticleSystem = increase.gameObject.AddComponent<ParticleSystem>();
            });
            Host.Frame();
            Assert.Equal(2f, increase.ParticleSystem.emission.rateOverTime.constant);
            Host.Seconds(2);
            Assert.Equal(4f, increase.ParticleSystem.emission.rateOverTime.constant, 1);
            Host.Seconds(2);
            Assert.Equal(5f, increase.ParticleSystem.emission.rateOverTime.constant);
            increase.StartRateOverTime = 0;
            // The copy is made after the start rate is set to 0, so it counts from 0 and from its
            // own creation, reaching 1 after one second.
            var fromZero = UnityEngine.Object.Instantiate(increase);
            Host.Seconds(1);
            Assert.Equal(1f, fromZero.ParticleSystem.emission.rateOverTime.constant, 1);
        }

        [Fact]
        public void PercentClampsAndScales()
        {
            percent half = 0.5f, over = 1.5f, under = -0.2f;
            // Converting clamps values to 0..1: 1.5 becomes 1 and -0.2 becomes 0.
            Assert.Equal((1f, 0f), ((float) over, (float) under));
            Assert.True(over.IsDone && under.IsEmpty && !half.IsDone);
            // Scale interpolates: 10 + 0.5 × (20 - 10) = 15.
            Assert.Equal(15f, half.Scale(10f, 20f));
            Assert.Equal("50.00%", half.ToString());
            Assert.True(half.CompareTo(over) < 0 && half.Equals((percent) 0.5f));
        }

        [Fact]
        public void SmoothStepEasesEachComponent()
        {
            // Each component is eased with 3t² - 2t³ at t = 0.25, which is 0.15625, so x goes 0 →
            // 0.15625 and w goes 1 → 1 - 0.15625 = 0.84375.
            var eased = Quaternion.identity.SmoothStep(new Quaternion(1, 0, 0, 0), 0.25f);
            Assert.Equal((0.15625f, 0.84375f), (eased.x, eased.w));
        }
    }
}
