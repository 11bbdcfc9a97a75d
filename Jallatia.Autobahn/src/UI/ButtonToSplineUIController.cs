/*
 * Moves a spline-following camera onto another spline when its button is clicked.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine.Splines;

namespace Jallatia.Autobahn.UI
{
    public class ButtonToSplineUIController : UIControllerBehaviour
    {
        public bool AddListener = true;
        public SplineFollower Camera;
        public SplineContainer Spline;

        protected override void SetupUI()
        {
            base.SetupUI();
            if (AddListener)
                GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        public void OnClick()
        {
            Camera.ChangeSpline(Spline, 0.3f);
            // When cutscenes are disabled in Settings, FastForward is called on the camera right
            // after the spline change.
            if (Settings.Instance.DisableCutscenes)
                Camera.FastForward();
        }
    }
}
