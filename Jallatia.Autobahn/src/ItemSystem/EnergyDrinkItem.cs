/*
 * Using the item boosts its user; a listener added before the boost call attaches a shield when
 * the boost starts and destroys it when the boost ends.
 */
using Jallatia.Autobahn.Steam;
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
  public class EnergyDrinkItem : MonoBehaviour
  {
    public EnergyDrinkShield Shield;

    public void OnUse(Item.ItemInteractionEvent.Args args)
    {
      args.User.OnBoostStart.AddListenerOnce(() =>
      {
        var shield = Instantiate(Shield, args.User.transform);
        shield.Character = args.User;
        args.User.OnBoostEnd.AddListenerOnce(() => Destroy(shield.gameObject));
      });
      args.User.Boost(Boost);
    }

    public float Boost = 7f;
  }
}
