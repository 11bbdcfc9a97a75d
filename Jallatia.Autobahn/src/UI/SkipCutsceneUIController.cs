/*
 * Skip button for cutscenes: a click fast-forwards the spline follower assigned as the camera.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public class SkipCutsceneUIController : UIControllerBehaviour
    {
        public Button Button;
        public SplineFollower Camera;

        protected override void SetupUI()
        {
            base.SetupUI();
            Button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Camera.FastForward();
        }
    }
}
