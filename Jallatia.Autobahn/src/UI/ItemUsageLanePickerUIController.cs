/*
 * Shows a lane highlight with the selected item's icon while the player prepares an item. Start
 * subscribes to the item preparing, unpreparing and used events and to lane-offset changes. Each
 * of these routes into HighlightLane, which hides the highlight or moves it to the given lane.
 */
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using UnityEngine;

namespace Jallatia.Autobahn.UI
{
    public class ItemUsageLanePickerUIController : MonoBehaviour
    {
        public Player Player;

        public TweenPosition ItemUsageLaneHighlight;
        public SpriteRenderer ItemUsageSprite;

        private void Start()
        {
            Player.Character.OnItemUsed.AddListener(OnItemUsed);

            Player.ItemLaneOffsetChanged.AddListener(OnItemLaneOffsetChanged);
            Player.Character.OnItemUnPreparing.AddListener(OnItemUnPreparing);
            Player.Character.OnItemPreparing.AddListener(OnItemPreparing);
        }

        private void OnItemPreparing(Item item)
        {
            // force is true only for lane items, so only they switch the highlight on. Other items
            // just update the sprite.
            HighlightLane(
                Player.ItemUsageTarget,
                item,
                item.UsageKind == Item.ItemUsageKind.Lane
            );
        }

        private void OnItemUnPreparing(Item item)
        {
            HighlightLane(null, item);
        }

        private void OnItemLaneOffsetChanged(int laneOffset)
        {
            HighlightLane(laneOffset, Player.Character.GetSelectedItem());
        }

        private void OnItemUsed(Item item)
        {
            HighlightLane(null, item);
        }

        /// <summary>
        /// A null offset hides the highlight and resets it to the centre. A number sets the tween
        /// target to offset times LANE_WIDTH, so -1 is one lane left and 0 is centred. The
        /// highlight only moves while already active or when force is true, so lane changes with
        /// the highlight hidden are ignored.
        /// </summary>
        private void HighlightLane(int? offset, Item item, bool force = false)
        {
            if (item)
                ItemUsageSprite.sprite = item.uiTexture;

            if (offset == null)
            {
                ItemUsageLaneHighlight.gameObject.SetActive(false);
                // Both the tween target and the current position are reset so the next show starts
                // from the centre rather than tweening in from the old lane.
                ItemUsageLaneHighlight.Target = new Vector3();
                ItemUsageLaneHighlight.transform.localPosition = new Vector3();
            }
            else if (ItemUsageLaneHighlight.gameObject.activeSelf || force)
            {
                var x = offset.Value * JallatiaConstants.LANE_WIDTH;
                ItemUsageLaneHighlight.Target = new Vector3(x, 0f);
                ItemUsageLaneHighlight.gameObject.SetActive(true);
            }
        }
    }
}
