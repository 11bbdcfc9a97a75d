/*
 * Grows a shield with its character's remaining boost, flashes a toggle during the last LowTime of
 * boost unless flashing colors are disabled, and force-throws vehicles it touches, counting
 * successful throws toward a boost stat.
 */
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.Steam;
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
  public class EnergyDrinkShield : MonoBehaviour
  {
    public Character Character;
    public float SizeFactor = 0.5f;
    public Vector3 MinScale = Vector3.one;
    public GameplayToggle LowTimeToggle;
    public float LowTimeToggleEvery = 0.1f;
    public float LowTime = 1f;
    private float _toggleTime;

    private void Update()
    {
      if (!Character)
        return;
      
      // Example: MinScale (1,1,1), SizeFactor 0.5 and 4 boost left give scale (3,3,3), shrinking
      // back toward MinScale as the boost runs out.
      transform.localScale = MinScale + Vector3.one * SizeFactor * Character.BoostedTimeLeft;
      if (Character.BoostedTimeLeft < LowTime && LowTimeToggle && !Settings.Instance.DisableFlashingColors)
      {
        _toggleTime += Time.deltaTime;
        if (_toggleTime >= LowTimeToggleEvery)
        {
          // Subtracting keeps the leftover time, so the flash rhythm does not drift with frame
          // length.
          _toggleTime -= LowTimeToggleEvery;
          LowTimeToggle.Toggle();
        }
      }
    }

    private void OnTriggerEnter(Collider other)
    {
      var vehicle = other.GetComponent<Vehicle>();
      if (vehicle)
      {
        Debug.LogFormat("Shield {0} throws {1}", this, vehicle);
        if (vehicle.ForceThrow() && Character.CanGrantAchievements)
          SteamAchievements.Instance.VehiclesDestroyedByBoost.Current++;
      }
    }
  }
}
