/*
 * Restarts the active scene when its button is clicked.
 */
using JetBrains.Annotations;
using UnityEngine.SceneManagement;

namespace Jallatia.Autobahn.UI
{
    public class ButtonReloadSceneUIController : UIControllerBehaviour
    {
        public bool AddListener = true;

        protected override void SetupUI()
        {
            base.SetupUI();
            if (AddListener)
                GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        [UsedImplicitly]
        public void OnClick()
        {
            // This is a static field, so the value set here before loading keeps its value across
            // the scene reload.
            InitialCutsceneSkip.GoToSingleplayer = true;
            // Loading by the active scene's build index reloads whatever scene is current, in
            // single mode by default.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
