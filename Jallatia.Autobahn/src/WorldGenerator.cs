using System;
using System.Collections.Generic;
using System.Linq;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Steam;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// Lays the endless road along +z for one runner: keeps SectionsAhead sections ahead of the runner's
    /// section and destroys those more than SectionsBehind behind it.
    /// </summary>
    public class WorldGenerator : MonoBehaviour, Vehicle.ISectionProvider
    {
        [Serializable]
        public class SectionEvent : UnityEvent<Section>
        {
        }

        public Character Character;
        public List<Section> SectionPrefabs = new List<Section>();
        public int SectionsAhead = 3;
        public int SectionsBehind = 1;
        public SectionEvent OnSectionSpawned;

        private readonly List<Section> _sections = new List<Section>();
        private readonly Dictionary<Section, Section> _prefabOfSection = new Dictionary<Section, Section>();
        private readonly HashSet<Section> _visitedPrefabs = new HashSet<Section>();
        private Section _runnerSection;

        public Section GetNextSection(Section after)
        {
            return after.NextSection;
        }

        /// <summary>
        /// Spawns after every Awake, so that a swap of SectionPrefabs made there applies.
        /// </summary>
        private void Start()
        {
            UpdateSections();
        }

        private void Update()
        {
            UpdateSections();
        }

        private void UpdateSections()
        {
            // A runner past the last section counts as in it, so the road keeps up with any speed.
            var runnerSection = Character
                ? _sections.FirstOrDefault(s => Character.transform.position.z < s.transform.position.z + s.Length) ?? _sections.LastOrDefault()
                : null;
            var index = runnerSection ? _sections.IndexOf(runnerSection) : 0;
            while (_sections.Count - 1 - index < SectionsAhead && SectionPrefabs.Count > 0)
                SpawnSection();

            for (; index > SectionsBehind; index--)
            {
                var old = _sections[0];
                _sections.RemoveAt(0);
                _prefabOfSection.Remove(old);
                _sections[0].PreviousSection = null;
                Destroy(old.gameObject);
            }

            if (runnerSection && runnerSection != _runnerSection)
                EnterSection(runnerSection);
        }

        private void SpawnSection()
        {
            var prefab = SectionPrefabs.Random();
            var last = _sections.LastOrDefault();
            var position = last ? last.transform.position + Vector3.forward * last.Length : transform.position;
            var section = Instantiate(prefab, position, Quaternion.identity, transform);
            section.PreviousSection = last;
            if (last)
                last.NextSection = section;
            _sections.Add(section);
            _prefabOfSection[section] = prefab;
            OnSectionSpawned.Invoke(section);
        }

        /// <summary>
        /// Grants VisitedAllSections once the runner has been in a section of every prefab.
        /// </summary>
        private void EnterSection(Section section)
        {
            _runnerSection = section;
            _visitedPrefabs.Add(_prefabOfSection[section]);
            if (Character.CanGrantAchievements && SectionPrefabs.All(_visitedPrefabs.Contains))
                SteamAchievements.Instance.VisitedAllSections.Granted = true;
        }
    }
}
