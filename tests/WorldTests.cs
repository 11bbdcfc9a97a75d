/*
 * Builds a runner, two normal sections that each carry a car, a tutorial section with an end
 * trigger, and a WorldGenerator handed to a TutorialWorldGenerator, then follows the road as the
 * runner advances. Spawned sections are collected through OnSectionSpawned, subscribed before the
 * first frame so the initial spawns are caught. Destroyed sections stay in that list and test
 * false, which the later counts rely on.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Jallatia.Autobahn;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Steam;
using Jallatia.Autobahn.Tutorial;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Tests.Build;

namespace Tests
{
    /// <summary>The endless road that WorldGenerator lays, beginning with the tutorial.</summary>
    public class WorldTests
    {
        [Fact]
        public void RoadKeepsAheadOfTheRunnerFromTheTutorialOnAndCarsCrossItsSeams()
        {
            Character runner = null;
            WorldGenerator world = null;
            Host.Load(() =>
            {
                runner = RunnerOnRoad().Character;
                runner.CanGrantAchievements = true;
                var car = AutobahnScene.Car("Car", 30f);
                var normal = new[] {AutobahnScene.Section("A"), AutobahnScene.Section("B")};
                foreach (var section in normal)
                    AutobahnScene.PlaceCar(section, car, 2, 0);
                var tutorial = AutobahnScene.Section("Tutorial");
                // The trigger sits at z 50 inside the tutorial, and crossing it ends the tutorial.
                AutobahnScene.Go("End", tutorial.transform, new Vector3(0, 1, 50)).AddComponent<EndTutorialTrigger>()
                    .gameObject.AddComponent<BoxCollider>().isTrigger = true;
                world = Add<WorldGenerator>("World");
                (world.Character, world.SectionPrefabs, world.SectionsAhead) = (runner, normal.ToList(), 2);
                var tutorialGenerator = world.gameObject.AddComponent<TutorialWorldGenerator>();
                (tutorialGenerator.WorldGenerator, tutorialGenerator.TutorialSectionPrefabs) = (world, new List<Section> {tutorial});
            });
            var spawned = new List<Section>();
            world.OnSectionSpawned.AddListener(spawned.Add);
            Host.Frame();
            Assert.Equal(3, spawned.Count);
            Assert.Equal("Tutorial(Clone)", spawned[0].name);
            Assert.Equal((spawned[1], spawned[0]), (spawned[0].NextSection, spawned[1].PreviousSection));
            // The first normal section starts at z 60, after the tutorial.
            Assert.Equal(60f, spawned[1].transform.position.z);
            Assert.Same(spawned[1], world.GetNextSection(spawned[0]));

            Host.Seconds(5f);
            Assert.Contains("Tutorial", Settings.Instance.TutorialsFinished.Current);
            Assert.True(SteamAchievements.Instance.PlayedTutorial.Granted);
            // At least one car's CurrentSection differs from the section it is parented to,
            // meaning it has crossed a seam.
            Assert.Contains(Object.FindObjectsOfType<Vehicle>(), car => car.CurrentSection != car.GetComponentInParent<Section>());
            Host.Seconds(15f);
            var runnerSection = spawned.Last(s => s && s.transform.position.z <= runner.transform.position.z);
            // Counting live sections from the runner's section onward gives 3: the runner's own
            // section plus SectionsAhead.
            Assert.Equal(3, spawned.Count(s => s) - spawned.Where(s => s).ToList().IndexOf(runnerSection));
            // The tutorial and the first normal section have been destroyed behind the runner, and
            // the oldest live section has its back link cleared.
            Assert.False(spawned[0] || spawned[1]);
            Assert.Null(spawned.First(s => s).PreviousSection);
            Assert.Contains(spawned.Skip(1), s => s.name == "A(Clone)");
            Assert.True(SteamAchievements.Instance.VisitedAllSections.Granted);
        }
    }
}
