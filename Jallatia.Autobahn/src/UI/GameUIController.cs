/*
 * Keeps the in-game item icons and one-time tutorial hints in step with the player's character.
 * Start subscribes handlers to the character's item and stagger events and to the player's
 * lane-offset change. Most item events rebuild the icon sprites under ItemIconLayouter through
 * RegenerateItemIcons, which sets a dirty flag so Update relays them out. Tutorial hints go
 * through ShowTutorialPrefab. It spawns a prefab under the player only the first time that
 * prefab's name is added to Settings.TutorialsFinished, replacing any hint still showing.
 */
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.ItemSystem;
using UnityEngine;

namespace Jallatia.Autobahn.UI
{
    public class GameUIController : MonoBehaviour
    {
        public Player Player;

        public GameObject ItemPreparingPrefab;
        public GameObject ItemSelectedPrefab;

        public CircleLayouter ItemIconLayouter;

        public GameObject SelectLaneTutorialPrefab;
        public GameObject ChangeItemTutorialPrefab;
        public GameObject PrepareItemTutorialPrefab;
        public GameObject UseItemTutorialPrefab;
        public GameObject TooManyItemsPrefab;
        public GameObject StaggeredPrefab;

        /// <summary>
        /// The tutorial hint currently on screen; it is destroyed when another hint replaces it.
        /// </summary>
        private GameObject _currentTutorialGameObject;
        /// <summary>
        /// Set once the icon children have been rebuilt, so that Update asks ItemIconLayouter to
        /// arrange them.
        /// </summary>
        private bool _itemIconLayouterDirty;

        private void Start()
        {
            Player.Character.OnItemAdded.AddListener(OnItemAdded);
            Player.Character.OnItemRemoved.AddListener(OnItemRemoved);
            Player.Character.OnItemChanged.AddListener(OnItemChanged);
            Player.Character.OnItemPreparing.AddListener(OnItemPreparing);
            Player.Character.OnItemUnPreparing.AddListener(OnItemUnPreparing);
            Player.Character.OnItemUsed.AddListener(OnItemUsed);
            Player.Character.OnStaggered.AddListener(OnStaggered);

            Player.ItemLaneOffsetChanged.AddListener(OnItemLaneOffsetChanged);


            // Builds icons for any items the character already holds before the first event
            // arrives.
            RegenerateItemIcons();
        }

        private void OnStaggered()
        {
            ShowTutorialPrefab(StaggeredPrefab);
        }

        private void OnItemUsed(Item item)
        {
            RegenerateItemIcons();
        }

        /// <summary>
        /// Every lane-offset change offers the use-item tutorial; once its name is recorded, this
        /// does nothing.
        /// </summary>
        private void OnItemLaneOffsetChanged(int laneOffset)
        {
            ShowTutorialPrefab(UseItemTutorialPrefab);
        }

        private void OnItemUnPreparing(Item item)
        {
            RegenerateItemIcons();
        }

        private void OnItemPreparing(Item item)
        {
            RegenerateItemIcons();

            // The lane-picking or use hint is tried first, chosen by the item's usage kind. Only
            // when that hint has already been shown does the item's own Tutorial prefab get a
            // turn, so one prepare shows at most one hint.
            if (!ShowTutorialPrefab(
                    item.UsageKind == Item.ItemUsageKind.Lane ? SelectLaneTutorialPrefab : UseItemTutorialPrefab
                ))
                ShowTutorialPrefab(item.Tutorial);
        }

        private void OnItemChanged(int selectedIndex)
        {
            RegenerateItemIcons();
        }

        private void OnItemRemoved(Item item)
        {
            RegenerateItemIcons();
        }

        private void OnItemAdded(Item item)
        {
            RegenerateItemIcons();

            // With MaxItems 3: the first item shows the prepare hint, the second the change-item
            // hint, and the third reaches the limit and shows TooManyItemsPrefab. Each hint
            // appears only the first time.
            var max = Player.Character.MaxItems;
            var num = Player.Character.Items.Count;
            ShowTutorialPrefab(
                num >= max ? TooManyItemsPrefab :
                num > 1 ? ChangeItemTutorialPrefab :
                PrepareItemTutorialPrefab
            );
        }

        private void Update()
        {
            if (_itemIconLayouterDirty)
                ItemIconLayouter.Relayout();
        }

        /// <summary>
        /// Reuses existing child sprites by index, destroys children past the item count and
        /// creates new ones for extra items, so child i ends up showing Items[i]. The hint under
        /// each icon is then removed, and one is created again only under the selected item.
        /// </summary>
        private void RegenerateItemIcons()
        {
            var t = ItemIconLayouter.transform;
            var count = t.childCount;
            var selectedItem = Player.Character.GetSelectedItem();

            Debug.LogFormat("Game UI - RegenerateItemIcons - Selected {0}", selectedItem);
            // Destroy surplus icons
            for (var i = Player.Character.Items.Count; i < count; i++)
                Destroy(t.GetChild(i).gameObject);

            for (var i = 0; i < Player.Character.Items.Count; i++)
            {
                var item = Player.Character.Items[i];
                SpriteRenderer itemSpriteRenderer;

                if (i < count)
                {
                    itemSpriteRenderer = t.GetChild(i).GetComponent<SpriteRenderer>();
                }
                else
                {
                    // New icons are named by index, placed on the TransparentFX layer and scaled
                    // to a tenth before being parented under the layouter.
                    var spriteTransform = new GameObject($"Item sprite #{i}").transform;
                    spriteTransform.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
                    itemSpriteRenderer = spriteTransform.gameObject.AddComponent<SpriteRenderer>();
                    spriteTransform.localScale = Vector3.one * 0.1f;
                    spriteTransform.transform.SetParent(t);
                }

                itemSpriteRenderer.sprite = item.uiTexture;

                Debug.LogFormat(
                    "Game UI - RegenerateItemIcons - {0} - Item {3} - Selected? {1} - Preparing? {2}",
                    i,
                    item == selectedItem,
                    Player.Character.PreparingItemUsage,
                    item
                );
                // Remove any existing hint before a new one is created
                var oldHintTransform = itemSpriteRenderer.transform.Find("SelectedOrPreparedHint");
                // Destroy only takes effect at the end of the frame, so the hint is renamed first.
                // Otherwise a later Find in the same frame would still return it by its old name.
                if (oldHintTransform)
                {
                    oldHintTransform.name = "SelectedOrPreparedHint_FlaggedForDelete";
                    Destroy(oldHintTransform.gameObject);

                    Debug.LogFormat(
                        " -> Game UI - RegenerateItemIcons - Destroy Hint of {0}", itemSpriteRenderer
                    );
                }

                // The hint prefab depends on whether the character is preparing an item. The fixed
                // name lets the next rebuild find and remove it.
                if (item == selectedItem)
                {
                    var hintPrefab = Player.Character.PreparingItemUsage ? ItemPreparingPrefab : ItemSelectedPrefab;
                    var selectedItemTransform =
                        Instantiate(hintPrefab, itemSpriteRenderer.transform);
                    selectedItemTransform.name = "SelectedOrPreparedHint";
                    Debug.LogFormat(
                        " -> Game UI - RegenerateItemIcons - Create Hint of {0}: {1}",
                        itemSpriteRenderer,
                        selectedItemTransform
                    );
                }
            }

            _itemIconLayouterDirty = true;
        }

        /// <summary>
        /// Returns false and shows nothing when AddTag returns false for the prefab's name;
        /// OnItemPreparing uses that result to fall back to another hint. The name is the key, so
        /// prefabs that share a name share one record.
        /// </summary>
        private bool ShowTutorialPrefab(GameObject prefab)
        {
            if (!Settings.Instance.TutorialsFinished.AddTag(prefab.name))
                return false;

            if (_currentTutorialGameObject)
                Destroy(_currentTutorialGameObject.gameObject);
            // Parented to the player's transform.
            _currentTutorialGameObject = Instantiate(prefab, Player.transform);
            return true;
        }
    }
}
