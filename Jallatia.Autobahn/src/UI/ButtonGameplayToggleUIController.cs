/*
 * Drives a GameplayToggle from a button click and from this component being enabled or disabled. A
 * click performs Action. OnEnable and OnDisable run the base class first, then perform
 * ActionOnEnable or ActionOnDisable.
 */
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public class ButtonGameplayToggleUIController : UIControllerBehaviour
    {
        public bool AddListener = true;
        public GameplayToggle GameplayToggle;
        public GameplayToggle.Action Action = GameplayToggle.Action.Toggle;
        /// <summary>
        /// These two fields have no initializer, so unless set in the inspector they hold the
        /// enum's zero value.
        /// </summary>
        public GameplayToggle.Action ActionOnEnable;
        public GameplayToggle.Action ActionOnDisable;

        protected override void SetupUI()
        {
            base.SetupUI();
            if (AddListener)
                GetComponent<Button>().onClick.AddListener(OnClick);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GameplayToggle.Perform(ActionOnEnable);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GameplayToggle.Perform(ActionOnDisable);
        }

        [UsedImplicitly]
        public void OnClick()
        {
            GameplayToggle.Perform(Action);
        }
    }
}
