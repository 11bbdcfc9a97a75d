/*
 * Handles an item use by spawning a truck in the targeted lane, by default 20 units behind the
 * user at ground level, and making it match the user's speed.
 */
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    public class TruckerRadioItem : MonoBehaviour
    {
        public TruckerRadioTruck TruckPrefab;
        public Vector3 Offset = new Vector3(0, 0, -20);
        
        public void OnUse(Item.ItemInteractionEvent.Args args)
        {
            Transform userTransform = args.User.transform;
            var forward = userTransform.forward;
            var lateral = userTransform.right * (args.LaneOffset ?? 0) * JallatiaConstants.LANE_WIDTH;
            // Offset is in world space, unlike forward and lateral, which follow the user's
            // facing.
            var position = userTransform.position + forward + lateral + Offset;
            position.y = 0f;
            // Set right after Instantiate, before the truck's Start reads TargetSpeed.
            Instantiate(TruckPrefab, position, Quaternion.identity).AdjustingSpeedTo = args.User;
        }
    }
}
