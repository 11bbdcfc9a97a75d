/*
 * Handles an item use by placing a plank one unit ahead of the user, moved sideways by the lane
 * offset, half a unit above the ground. Its velocity is the user's speed plus Speed along world z.
 */
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    public class PlankItem : MonoBehaviour
    {
        public float Speed = 10f;

        public PlankDrop PlankPrefab;
        
        public void OnUse(Item.ItemInteractionEvent.Args args)
        {
            var speed = args.User.CurrentAbsoluteSpeed + Speed;
            var userTransform = args.User.transform;
            var forward = userTransform.forward;
            // Lane offset times LANE_WIDTH: an offset of -1 places the plank 5 units toward the
            // user's left.
            var lateral = userTransform.right * (args.LaneOffset ?? 0) * JallatiaConstants.LANE_WIDTH;
            var position = userTransform.position + forward + lateral;
            position.y = 0.5f;
            var plank = Instantiate(PlankPrefab, position, Quaternion.identity);
            plank.transform.forward = forward;
            // PlankDrop reapplies this velocity every physics step, so the plank keeps this speed
            // for its whole life.
            plank.Velocity = new Vector3(0, 0, speed);
        }
    }
}
