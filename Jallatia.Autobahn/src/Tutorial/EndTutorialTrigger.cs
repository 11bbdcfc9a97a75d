/*
 * When an object with a Player component enters this trigger, it marks the tutorial finished in
 * the settings and grants the tutorial achievement.
 */
using Jallatia.Autobahn.Steam;
using UnityEngine;

namespace Jallatia.Autobahn.Tutorial
{
    public class EndTutorialTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<Player>())
            {
                Settings.Instance.TutorialsFinished.AddTag("Tutorial");
                SteamAchievements.Instance.PlayedTutorial.Granted = true;
            }
        }
    }
}
