/*
 * Turns keyboard and mouse input into calls on the Character each frame: lane switches or lane
 * aiming, jumps, speeding up or slowing down, item selection, and preparing, confirming or
 * cancelling an item. ItemUsageTarget links the mouse-button steps. A left press sets it to 0, A/D
 * moves it through Aim while a Lane item is being prepared, the release passes it to the confirm
 * call, and then it is cleared. Awake must run before Update, because Update uses Character
 * without a null check.
 */
using System;
using Jallatia.Autobahn.ItemSystem;
using Jallatia.Autobahn.Steam;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// The runner that the keyboard and mouse steer; it sits beside its Character.
    /// </summary>
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// A concrete subclass of the generic UnityEvent, so the event can be serialized and wired
        /// in the inspector.
        /// </summary>
        [Serializable]
        public class LaneOffsetEvent : UnityEvent<int>
        {
        }

        public Character Character;
        /// <summary>
        /// Raised with the new offset only when Aim actually changes the target.
        /// </summary>
        public LaneOffsetEvent ItemLaneOffsetChanged;

        /// <summary>
        /// The lane offset from -1 to 1 that a Lane item is aimed at while it is prepared; null otherwise.
        /// </summary>
        [NonSerialized] public int? ItemUsageTarget;

        private void Awake()
        {
            // Falls back to a Character on the same GameObject; Awake then subscribes to its death
            // event, so a missing Character would throw here.
            if (!Character)
                Character = GetComponent<Character>();
            Character.OnDeath.AddListener(SteamLeaderboards.UpdateScore);
        }

        private void Update()
        {
            // +1 for right, -1 for left, and 0 when neither or both were pressed this frame: D and
            // A together give 1 - 1 = 0.
            var sideways = (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow) ? 1 : 0)
                           - (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow) ? 1 : 0);
            if (sideways != 0)
            {
                // While a Lane item is being prepared, the sideways keys aim instead of switching
                // lanes. Aim is clamped to -1..1: with the target at 1, pressing D gives Clamp(2)
                // = 1 and no event. A null target counts as 0.
                if (Character.PreparingItemUsage && IsLaneItem(Character.GetSelectedItem()))
                    Aim(Mathf.Clamp((ItemUsageTarget ?? 0) + sideways, -1, 1));
                else
                    Character.SwitchLane(sideways);
            }

            if (Input.GetKeyDown(KeyCode.Space))
                Character.Jump();

            // These use held keys rather than presses, so the speed input is sent every frame;
            // holding both sends 0.
            var faster = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
            var slower = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);
            Character.MoveFasterSlowDown((faster ? 1 : 0) - (slower ? 1 : 0));

            var scroll = Input.mouseScrollDelta.y;
            // Any scroll amount counts as one step (up +1, down -1), and the setting flips the
            // sign.
            if (scroll != 0)
                Character.ChangeItemSelection((scroll > 0 ? 1 : -1) * (Settings.Instance.InvertItemScrollDirection ? -1 : 1));

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                // Set first, since the preparing listeners read it.
                ItemUsageTarget = 0;
                Character.PrepareUsingItem();
            }

            // The selected item is checked again on release, so a lane target is only sent if a
            // Lane item is still selected then.
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                if (IsLaneItem(Character.GetSelectedItem()))
                    Character.ConfirmUsingItemWithLaneTarget(ItemUsageTarget ?? 0);
                else
                    Character.ConfirmUsingItemWithoutTarget();
                ItemUsageTarget = null;
            }

            if (Input.GetKeyDown(KeyCode.Mouse1))
            {
                Character.CancelUsingItem();
                // Cleared after the cancel, so the next press starts aiming from the middle lane
                // again.
                ItemUsageTarget = null;
            }
        }

        private static bool IsLaneItem(Item item)
        {
            // Unity's bool conversion makes a null or destroyed item count as not a lane item.
            return item && item.UsageKind == Item.ItemUsageKind.Lane;
        }

        private void Aim(int target)
        {
            // Skips repeat values so that listeners only hear real changes.
            if (target == ItemUsageTarget)
                return;
            ItemUsageTarget = target;
            ItemLaneOffsetChanged.Invoke(target);
        }
    }
}
