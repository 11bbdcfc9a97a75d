using Jallatia.Autobahn.Generic;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    /// <summary>
    /// After a reload asked for by GoToSingleplayer, goes straight to the game as the Singleplayer button
    /// does, with the camera's cutscene fast-forwarded.
    /// </summary>
    public class InitialCutsceneSkip : UIControllerBehaviour
    {
        public static bool GoToSingleplayer;

        public Button SingleplayerButton;
        public SplineFollower Camera;

        protected override void SetupUI()
        {
            if (!GoToSingleplayer)
                return;
            GoToSingleplayer = false;
            // Waits for the next update, so that every button has set up its listeners.
            TimerEvent.NextUpdate(() =>
            {
                SingleplayerButton.onClick.Invoke();
                Camera.FastForward();
            });
        }
    }
}
