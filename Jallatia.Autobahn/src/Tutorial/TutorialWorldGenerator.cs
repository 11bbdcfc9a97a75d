/*
 * If the tutorial is not marked finished, Awake replaces the world generator's section pool with
 * the tutorial sections. A callback registered with AddListenerOnce on the section-spawned event
 * then appends the original sections, so normal sections follow the tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using Jallatia.Autobahn.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Tutorial
{
    public class TutorialWorldGenerator : MonoBehaviour
    {
        public List<Section> TutorialSectionPrefabs;
        public WorldGenerator WorldGenerator;

        private void Awake()
        {
            if (!Settings.Instance.TutorialsFinished.Current.Contains("Tutorial"))
            {
                Debug.LogFormat("Starting tutorial {0}", this);
                var old = WorldGenerator.SectionPrefabs;
                // Copied into a new list so the later AddRange leaves TutorialSectionPrefabs
                // unchanged.
                WorldGenerator.SectionPrefabs = new List<Section>(TutorialSectionPrefabs);
                WorldGenerator.OnSectionSpawned.AddListenerOnce(_ =>
                {
                    Debug.LogFormat("Finished tutorial {0}", this);
                    WorldGenerator.SectionPrefabs.AddRange(old);
                });
            }
        }
    }
}
