/*
 * Quits the application when the assigned Button is clicked; in the Unity editor, Application.Quit
 * has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public class QuitGameUIController : UIControllerBehaviour
    {
        public Button Button;

        protected override void SetupUI()
        {
            base.SetupUI();

            Button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Application.Quit();
        }
    }
}
