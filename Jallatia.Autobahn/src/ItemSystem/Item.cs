/*
 * Relays an item's use through UnityEvents. Prepare switches the gameplay toggle on and raises
 * OnPrepare; Cancel switches it off and raises OnStopPreparing. Each Use method builds event
 * arguments for one target kind and passes them to UseImpl. UseImpl rejects a kind that differs
 * from UsageKind, switches the toggle off and raises OnUse.
 */
using System;
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn.ItemSystem
{
    [RequireComponent (typeof(GameplayToggle))]
    public class Item : MonoBehaviour
    {
        /// <summary>
        /// The target kind this item accepts; UseImpl throws on any other kind.
        /// </summary>
        public ItemUsageKind UsageKind;
        
        /// <summary>
        /// Events are invoked with ?., so an unassigned event is skipped.
        /// </summary>
        [CanBeNull] public ItemInteractionEvent OnUse;
        [CanBeNull] public ItemInteractionEvent OnPrepare;
        [CanBeNull] public ItemInteractionEvent OnStopPreparing;
        public Sprite uiTexture;
        public GameObject Tutorial;

        private GameplayToggle _usingToggle;
        
        private void Awake()
        {
            _usingToggle = GetComponent<GameplayToggle>();
            // Starts switched off, so the toggle is on only while the item is being prepared.
            _usingToggle.Set(false);
        }

        public void Prepare(Character character)
        {
            Debug.LogFormat("{0} is preparing item {1}", character, this);
            _usingToggle.Set(true);
            OnPrepare?.Invoke(new ItemInteractionEvent.Args(character, this, ItemInteractionKind.Prepare));
        }
        
        public void Cancel(Character character)
        {
            Debug.LogFormat("{0} is stopping to prepare item {1}", character, this);
            _usingToggle.Set(false);
            OnStopPreparing?.Invoke(new ItemInteractionEvent.Args(character, this, ItemInteractionKind.Cancel));
        }
        
        public void UseWithoutTarget(Character character)
        {
            UseImpl(character, ItemUsageKind.None, new ItemInteractionEvent.Args(character, this, ItemInteractionKind.Use));
        }

        public void UseWithLaneTarget(Character character, int lane)
        {
            // Lane is an absolute lane index; Args.LaneOffset turns it into lanes relative to the
            // user.
            UseImpl(character, ItemUsageKind.Lane, new ItemInteractionEvent.Args(character, this, ItemInteractionKind.Use) {Lane = lane});
        }

        public void UseWithCharacterTarget(Character character, Character target)
        {
            UseImpl(character, ItemUsageKind.Character, new ItemInteractionEvent.Args(character, this, ItemInteractionKind.Use) {Character = target});
        }

        private void UseImpl(Character character, ItemUsageKind kind, ItemInteractionEvent.Args args)
        {
            Debug.LogFormat("{0} is using item {1} - {2}", character, this, args);
            if (kind != UsageKind)
            {
                // Throws before the toggle changes, so a mismatched use leaves the preparing state
                // as it was and raises no event.
                throw new InvalidOperationException($"Cannot use item {name} with usage kind {kind} since it is a {UsageKind} usage kind item.");
            }
            // Switched off before OnUse, so handlers already see the item as no longer prepared.
            _usingToggle.Set(false);
            OnUse?.Invoke(args);
        }

        [Serializable]
        public class ItemInteractionEvent : UnityEvent<ItemInteractionEvent.Args>
        {
            public class Args : EventArgs
            {
                [NotNull] public Character User;
                [NotNull] public Item Item;
                public ItemInteractionKind Interaction;
                [CanBeNull] public Character Character;
                [CanBeNull] public int? Lane;

                /// <summary>
                /// The target lane minus the user's current lane, computed on every read; target
                /// lane 3 from lane 1 gives 2. Null when there is no lane target.
                /// </summary>
                [CanBeNull]
                public int? LaneOffset => Lane.HasValue
                    ? Lane.Value - User.GetCurrentLane()
                    : default(int?);

                public Args([NotNull] Character user, [NotNull] Item item, ItemInteractionKind interaction)
                {
                    User = user;
                    Item = item;
                    Interaction = interaction;
                }

                public override string ToString()
                {
                    return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}", nameof(User), User, nameof(Item), Item, nameof(Interaction), Interaction, nameof(Character), Character, nameof(Lane), Lane, nameof(LaneOffset), LaneOffset);
                }
            }
        }
        
        public enum ItemInteractionKind
        {
            /// <summary>
            /// cast signal
            /// </summary>
            Prepare,
            /// <summary>
            /// stop casting signal
            /// </summary>
            Cancel,
            /// <summary>
            /// cast item
            /// </summary>
            Use,
        }

        public enum ItemUsageKind
        {
            /// <summary>
            /// None takes no target; Lane and Character each require the matching Use method.
            /// </summary>
            None,
            Lane,
            Character,
        }
    }
}
