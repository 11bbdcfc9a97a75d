/*
 * Runs the example's full scene through Game and the AutobahnScene helpers, clicking buttons by
 * name and reading the texts and components found. The tests cover the menus, settings,
 * achievements, stats, news, game-over screen and item hints, plus a few effect components built
 * alone in Host.Load. Several tests rely on shared instances (Settings.Instance and
 * SteamAchievements.Instance) and on the static InitialCutsceneSkip.GoToSingleplayer flag. Waits
 * such as 1.6 s after a death match the delay before the game-over screen appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using Jallatia.Autobahn.News;
using Jallatia.Autobahn.Steam;
using Jallatia.Autobahn.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Example.AutobahnScene;
using Object = UnityEngine.Object;
using static Tests.Build;

namespace Tests
{
    /// <summary>The game's screens and buttons in the example's scene, and the small effects beside them.</summary>
    public class ScreenTests
    {
        [Fact]
        public void SettingsScreenWritesResetsAndCountsTutorialsAndTheGameFollowsIt()
        {
            Game();
            Click("Settings");
            // With no finished tutorials, the reset button reads 0 and cannot be pressed.
            Assert.Equal(("Reset 0 Tutorials", false), (Text("Reset tutorials"), Find<Button>("Reset tutorials").interactable));
            Find<Toggle>("Reduced violence").isOn = true;
            Find<Toggle>("No flashing lights").isOn = true;
            Find<Slider>("Volume").value = 1f;
            var mixer = Find<AdjustMixerVolumeToSetting>("Audio").Mixer;
            // A copy of the runner's death effect is made so that its renderer can be seen
            // switching off under reduced violence and back to Mesh after reset.
            var blood = Object.Instantiate(Find<Player>("Runner").Character.DeathFxPrefab).GetComponent<ParticleSystemRenderer>();
            // The volume slider at 1 sets the mixer's MasterVolume to 20, while the reset value of
            // 0.5 sets it to 0.
            Assert.True(Settings.Instance.ReducedViolence && mixer.GetFloat("MasterVolume", out var volume) && volume == 20f);
            Assert.Equal(ParticleSystemRenderMode.None, blood.renderMode);
            // Turning off flashing lights stops the blue siren from blinking.
            Assert.False(Find<Indicator>("Siren blue").Blinking);
            // Adding a finished tutorial tag updates the open screen at once: the label shows 1
            // and the button becomes usable.
            Settings.Instance.TutorialsFinished.AddTag("Tutorial");
            Assert.Equal(("Reset 1 Tutorials", true), (Text("Reset tutorials"), Find<Button>("Reset tutorials").interactable));

            Click("Reset settings");
            // Reset settings restores the defaults, and Reset tutorials brings the count back to
            // 0.
            Click("Reset tutorials");
            Assert.False(Settings.Instance.ReducedViolence || Find<Toggle>("Reduced violence").isOn);
            Assert.Equal((0.5f, ParticleSystemRenderMode.Mesh), (Find<Slider>("Volume").value, blood.renderMode));
            Assert.True(mixer.GetFloat("MasterVolume", out volume) && volume == 0f);
            Assert.Equal("Reset 0 Tutorials", Text("Reset tutorials"));
        }

        [Fact]
        public void ClosedSettingsScreenCountsNewHintsAndALeftSceneNoLonger()
        {
            Game();
            Click("Settings");
            // The label is kept from the open settings screen so its text can be read after the
            // screen closes and after the scene is reloaded.
            var label = Find<Button>("Reset tutorials").GetComponentInChildren<TMP_Text>();
            Click("Close settings");
            Click("Singleplayer");
            // Consuming a pickup and adding its item by hand shows the prepare item hint, and
            // counts one pickup for the achievements.
            Find<Player>("Runner").Character.AddItemInstance(Object.FindObjectsOfType<ItemPickup>()[0].Consume());
            Host.Frame();
            Assert.True(Find<Transform>("Prepare item hint"));
            Assert.Equal((1, "Reset 1 Tutorials"), (SteamAchievements.Instance.ItemsPickedUp.Current, label.text));

            // With this flag set the reloaded scene goes straight into the game, so its pickups
            // exist three frames later.
            InitialCutsceneSkip.GoToSingleplayer = true;
            SceneManager.LoadScene(0);
            Host.Frames(3);
            var (runner, pickups) = (Find<Player>("Runner").Character, Object.FindObjectsOfType<ItemPickup>());
            runner.AddItemInstance(pickups[0].Consume());
            runner.AddItemInstance(pickups[1].Consume());
            Host.Frame();
            Assert.True(Find<Transform>("Change item hint"));
            // The label from the scene that was left stays at 1, even though the change item hint
            // was finished in the new scene.
            Assert.Equal("Reset 1 Tutorials", label.text);
        }

        [Fact]
        public void AchievementsAndStatsScreensShowWhatIsEarned()
        {
            Game();
            SteamAchievements.Instance.PlayedTutorial.Granted = true;
            SteamAchievements.Instance.Highscore.Current = 321;
            Click("Achievements");
            // A granted achievement is listed in green with its title, and one not yet earned in
            // red with its hint.
            Assert.StartsWith("<color=green>The wise one:</color> Played the tutorial!", Text("Achievements text"));
            Assert.Contains("<color=red>Gotta go fast:</color> Escaping is easier the faster you are", Text("Achievements text"));
            Click("Stats");
            Assert.StartsWith("<color=blue>Highscore:</color> 321", Text("Stats text"));
        }

        [Fact]
        public void AchievementsScreenTellsTheThreeScoreAchievementsApart()
        {
            Game();
            SteamAchievements.Instance.MoreThan100Score.Granted = true;
            Click("Achievements");
            // With only the over-100 achievement granted, entries 1 to 3 show it in green and the
            // two higher score achievements in red.
            var lines = Text("Achievements text").Split('\n');
            Assert.StartsWith("<color=green>Amateur bank robber:", lines[1]);
            Assert.StartsWith("<color=red>Making a fool of the police:", lines[2]);
            Assert.StartsWith("<color=red>Most wanted:", lines[3]);
        }

        [Fact]
        public void NewsHelicopterFliesAtItsSpeedOverTheRunnerAndAirsEpisodes()
        {
            NewsHelicopter heli = null;
            Host.Load(() =>
            {
                var news = News().NewsShow;
                // Equal min and max offsets of x = 10 at speed 2 move the helicopter 2 units
                // toward that offset in one second.
                heli = Add<NewsHelicopter>("Helicopter");
                (heli.Tracking, heli.Show, heli.Speed) = (RunnerOnRoad(30f).Character, news, 2f);
                (heli.SearchLight, heli.Cameras) = (Add<Light>("Search light"), new List<Camera> {Add<Camera>("Camera")});
                (heli.MinOffset, heli.MaxOffset, heli.OffsetInterval) = (new Vector3(10, 0, 0), new Vector3(10, 0, 0), 100f);
            });
            Host.Seconds(1f);
            Assert.Equal(2f, heli.transform.localPosition.x, 1);
            // Within the first second the helicopter has started an episode on its show and turned
            // its camera on.
            Assert.NotNull(heli.Show.CurrentShow);
            Assert.True(heli.Cameras[0].enabled);
        }

        [Fact]
        public void NewsEpisodeRunsOnTheTickerUntilItsEnd()
        {
            Game();
            var show = Find<NewsShow>("News");
            var ended = 0;
            show.OnEndEpisode.AddListener(_ => ended++);
            show.AirNewEpisodeNow(Find<Player>("Runner").Character);
            var text = Text("News text");
            // The ticker text opens with spaces and a +++ separator and holds one of two
            // greetings.
            Assert.StartsWith("     +++ ", text);
            Assert.True(text.Contains("Welcome to the news at") || text.Contains("and these are the news"));
            Assert.True(show.CurrentShow != null && Find<Transform>("Ticker"));
            // An episode lasts text length × 18 / 400 seconds; the test checks 0.2 s before that
            // and again 0.2 s after.
            Host.Seconds(text.Length * 18f / 400f - 0.2f);
            Assert.Equal(0, ended);
            Host.Seconds(0.4f);
            Assert.Equal(1, ended);
            Assert.True(show.CurrentShow == null && !Find<Transform>("Ticker"));
        }

        [Fact]
        public void StatsAndSettingsAreKeptBetweenRuns()
        {
            // Player prefs go to a fresh temporary file, which the finally block deletes, so the
            // saved values come only from this test.
            Host.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                Host.Load(() => News());
                SteamAchievements.Instance.Deaths.Current = 2;
                Settings.Instance.ReducedViolence.Current = true;
                // Stopping ends the run, and loading again reads the saved values back: the total
                // deaths stay 2 while the per-run count starts at 0.
                Host.Stop();
                Host.Load(() => News());
                Assert.Equal((2, 0), (SteamAchievements.Instance.Deaths.Current, SteamAchievements.Instance.Deaths.ThisRun));
                Assert.True(Settings.Instance.ReducedViolence);
            }
            finally
            {
                File.Delete(Host.PlayerPrefsPath);
                Host.PlayerPrefsPath = null;
            }
        }

        [Fact]
        public void GameOverScreenShowsTheScoreAndPlayAgainGoesStraightToTheGame()
        {
            Game();
            Click("Singleplayer");
            var runner = Find<Player>("Runner").Character;
            Host.Seconds(1f);
            runner.ForceDeath(Character.DeathCause.Generic);
            // The game-over screen does not appear right after the death; 1.6 s later it shows the
            // final score.
            Assert.Null(Find<Transform>("Game over screen"));
            Host.Seconds(1.6f);
            Assert.Equal($"Score: {runner.Score}", Text("Final score"));

            Click("Play again");
            Host.Frames(3);
            // Play again loads a new runner and skips the opening: the game is running, the camera
            // spline is done, and the singleplayer flag is cleared.
            Assert.NotSame(runner, Find<Player>("Runner").Character);
            Assert.True(Find<GameplayToggle>("Game running").State);
            Assert.True(Find<SplineFollower>("Main Camera").Progress.IsDone);
            Assert.False(InitialCutsceneSkip.GoToSingleplayer);
        }

        [Fact]
        public void MenuSkipsTheCutsceneStartsThePausesAndQuits()
        {
            Game();
            var camera = Find<SplineFollower>("Main Camera");
            Click("Skip");
            Host.Frame();
            // Skip finishes the camera's opening path and removes the button.
            Assert.True(camera.Progress.IsDone && !Find<Button>("Skip"));
            Click("Quit");
            // Quit only records a request in Host.
            Assert.True(Host.QuitRequested);

            Click("Singleplayer");
            // Starting singleplayer switches the camera to the game spline and removes the main
            // menu, while a Skip button is present again.
            Assert.Equal("Game spline", camera.Spline.name);
            Assert.True(Find<Button>("Skip") && !Find<MainMenuUIController>("Main menu"));
            var runner = Find<Player>("Runner").transform;
            Click("Pause");
            var z = runner.position.z;
            Host.Frames(10);
            // While paused the time scale is 0 and the runner does not move over ten frames;
            // resuming restores 1 and movement.
            Assert.Equal((0f, z), (Time.timeScale, runner.position.z));
            Click("Resume");
            Host.Frame();
            Assert.True(Time.timeScale == 1f && runner.position.z > z);
        }

        [Fact]
        public void ItemIconsLaneHighlightAndHintsFollowTheInventory()
        {
            Game();
            Click("Singleplayer");
            var player = Find<Player>("Runner");
            var runner = player.Character;
            var pickups = Object.FindObjectsOfType<ItemPickup>();
            runner.AddItemInstance(pickups[0].Consume());
            Host.Frame();
            var icons = Find<CircleLayouter>("Item icons").transform;
            // One item gives one icon, marked as selected.
            Assert.True(icons.childCount == 1 && icons.GetChild(0).Find("SelectedOrPreparedHint"));
            Assert.True(Find<Transform>("Prepare item hint"));
            runner.AddItemInstance(pickups[1].Consume());
            Host.Frame();
            Assert.Equal(2, icons.childCount);
            // A second item replaces the prepare hint with the change hint.
            Assert.True(Find<Transform>("Change item hint") && !Find<Transform>("Prepare item hint"));

            runner.ChangeItemSelection(1);
            // Setting the aim target to 0 before preparing starts the lane highlight on the
            // runner's own lane.
            player.ItemUsageTarget = 0;
            runner.PrepareUsingItem();
            Host.Frame();
            Assert.True(Find<Transform>("Select lane hint") && icons.GetChild(1).Find("SelectedOrPreparedHint"));
            player.ItemLaneOffsetChanged.Invoke(-1);
            Host.Seconds(0.5f);
            // An offset of -1 moves the highlight to x = -5, one lane left, within 0.5 s.
            Assert.Equal(-5f, Find<TweenPosition>("Lane highlight").transform.localPosition.x);
            Assert.True(Find<Transform>("Use item hint"));
            runner.CancelUsingItem();
            runner.PrepareUsingItem();
            Host.Frame();
            // Cancelling and preparing again puts the highlight back at x = 0.
            Assert.Equal(0f, Find<TweenPosition>("Lane highlight").transform.localPosition.x);
            // The selected item's own tutorial object is shown.
            Assert.True(Find<Transform>(runner.Items[1].Tutorial.name));
            runner.ForceStagger();
            Assert.True(Find<Transform>("Staggered hint"));
        }

        [Fact]
        public void GarageDoorsSwingOpenForTheCameraAndCloseBehindIt()
        {
            OpeningSequenceOpenDoors doors = null;
            Transform camera = null;
            Host.Load(() =>
            {
                doors = Add<OpeningSequenceOpenDoors>("Garage");
                doors.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                (doors.Left, doors.Right) = (new GameObject("left").transform, new GameObject("right").transform);
                // A linear curve from 0 to 1 drives the opening.
                doors.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                camera = Body<Camera>("camera", new Vector3(0, 0, -5)).transform;
            });
            camera.position = Vector3.zero;
            Host.Seconds(0.5f);
            // Half a second in, the left door is partway, between 60 and 90 degrees; after 1.1 s
            // it stands at 160 and the right door at 200, that is -160.
            Assert.InRange(doors.Left.localRotation.eulerAngles.y, 60f, 90f);
            Host.Seconds(0.6f);
            Assert.Equal(160f, doors.Left.localRotation.eulerAngles.y, 1);
            Assert.Equal(200f, doors.Right.localRotation.eulerAngles.y, 1);
            camera.position = new Vector3(0, 0, 5);
            Host.Seconds(1.1f);
            // Once the camera leaves the trigger box, the doors swing back to 0 within 1.1 s.
            Assert.Equal(0f, doors.Left.localRotation.eulerAngles.y, 1);
        }

        [Fact]
        public void FixedSizeScrollRectKeepsItsHandleSize()
        {
            FixedSizeScrollRect scroll = null;
            Host.Load(() =>
            {
                scroll = Add<FixedSizeScrollRect>("list");
                (scroll.content, scroll.viewport) = (Add<RectTransform>("content"), scroll.GetComponent<RectTransform>());
                // With FixVerticalSize set, only the vertical handle is held at 0.1, while the
                // horizontal one comes out as 0.25.
                scroll.content.sizeDelta = new Vector2(400, 400);
                (scroll.verticalScrollbar, scroll.horizontalScrollbar) = (Add<Scrollbar>("vertical"), Add<Scrollbar>("horizontal"));
                scroll.FixVerticalSize = true;
            });
            Host.Frame();
            Assert.Equal((0.1f, 0.25f), (scroll.verticalScrollbar.size, scroll.horizontalScrollbar.size));
            // Even after its size is set to 1, a layout rebuild puts the vertical handle back to
            // 0.1.
            scroll.verticalScrollbar.size = 1f;
            scroll.Rebuild(CanvasUpdate.Layout);
            Assert.Equal(0.1f, scroll.verticalScrollbar.size);
        }

        [Fact]
        public void BlopGivesEveryPartOfItsThingABodyWhenSomethingArrives()
        {
            Blop blop = null;
            Transform truck = null;
            Host.Load(() =>
            {
                blop = Add<Blop>("Billboard");
                blop.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                blop.Thing = new GameObject("sign");
                new GameObject("board").transform.SetParent(blop.Thing.transform);
                // The truck starts outside the trigger at z = -5, so nothing gets a Rigidbody
                // until it moves in.
                truck = Body<Light>("truck", new Vector3(0, 0, -5)).transform;
            });
            Host.Frame();
            Assert.Null(blop.Thing.GetComponent<Rigidbody>());
            truck.position = Vector3.zero;
            Host.Frames(2);
            // Every transform under Thing, the sign and its board, gains a Rigidbody.
            Assert.All(blop.Thing.GetComponentsInChildren<Transform>(), part => Assert.NotNull(part.GetComponent<Rigidbody>()));
        }

        [Fact]
        public void EffectIsDestroyedOnceItsParticlesHaveFinished()
        {
            GameObject explosion = null;
            // The effect's particles last 1 s: the object exists at 0.9 s and has been destroyed
            // by 1.1 s.
            Host.Load(() => explosion = Object.Instantiate(Fx("Explosion", 1f)));
            Host.Seconds(0.9f);
            Assert.True(explosion);
            Host.Seconds(0.2f);
            Assert.False(explosion);
        }
    }
}
