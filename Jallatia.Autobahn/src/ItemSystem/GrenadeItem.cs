/*
 * Handles an item use by spawning a grenade one unit ahead of the user, shifted sideways by the
 * lane offset. The grenade is given the user's speed plus Speed along world z.
 */
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    public class GrenadeItem : MonoBehaviour
    {
        public float Speed = 10f;

        public GrenadeDrop GrenadePrefab;
        
        public void OnUse(Item.ItemInteractionEvent.Args args)
        {
            var speed = args.User.CurrentAbsoluteSpeed + Speed;
            var userTransform = args.User.transform;
            var forward = userTransform.forward;
            // LaneOffset counts lanes from the user's lane, and null means straight ahead; an
            // offset of 1 shifts the grenade 5 units along the user's right.
            var lateral = userTransform.right * (args.LaneOffset ?? 0) * JallatiaConstants.LANE_WIDTH;
            var position = userTransform.position + forward + lateral;
            position.y = 0.5f;
            var grenade = Instantiate(GrenadePrefab, position, Quaternion.identity);
            grenade.transform.forward = forward;
            // The velocity is along world z, not the grenade's facing. It is set here, before the
            // grenade's Start applies it.
            grenade.Velocity = new Vector3(0, 0, speed);
        }
    }
}
