/*
 * Saves the given score to PlayerPrefs under a fixed key.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Steam
{
  public class SteamLeaderboards : MonoBehaviour
  {
    public static void UpdateScore(int score)
    {
      PlayerPrefs.SetInt("Score/Main", score);
    }
  }
}
