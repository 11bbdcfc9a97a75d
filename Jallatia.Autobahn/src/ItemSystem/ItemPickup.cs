/*
 * Offers a trigger pickup. When a character with room for another item enters, it hands over a
 * fresh copy of a random entry from ItemPrefabs and destroys itself. Its hint stops detecting the
 * player once a tutorial tag equal to the pickup's GameObject name is recorded in settings.
 */
using System.Linq;
using Jallatia.Autobahn.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn.ItemSystem
{
    public class ItemPickup : MonoBehaviour
    {
        public Item[] ItemPrefabs;
        public GameplayToggle Hint;

        public Item Consume()
        {
            // A new instance is created, so the prefab itself is never handed out. Destroy is
            // deferred, so the pickup still exists when this returns.
            var item = Instantiate(ItemPrefabs.Random());
            Destroy(gameObject);
            return item;
        }

        private void Awake()
        {
            Settings.Instance.TutorialsFinished.Use(tuts =>
            {
                // Tutorial tags are keyed by the GameObject name, the same name CompleteTutorial
                // stores, so renaming a pickup brings its hint back.
                if (tuts.Contains(name))
                {
                    Hint.PlayerDetection = GameplayToggle.PlayerDetectionType.None;
                }
            });
        }
        
        // trigger, no collider here
        private void OnTriggerEnter(Collider other)
        {
            var character = other.gameObject.GetComponent<Character>();
            // A character that cannot hold more items leaves the pickup in place.
            if (character && character.CanHoldMoreItems)
            {
                Debug.LogFormat("Character {0} picked up pickup {1}", character, this);
                var item = Consume();
                character.AddItemInstance(item);
            }
        }

        public void CompleteTutorial(bool state)
        {
            // Only true records completion; false does nothing, and no tag is ever removed here.
            if (state)
            {
                Settings.Instance.TutorialsFinished.AddTag(name);
            }
        }
    }
}
