/*
 * Freezes game time while this UI is enabled. When it is disabled, the time scale is set back to 1
 * rather than to any earlier value.
 */
namespace Jallatia.Autobahn.UI
{
    public class PauseGameUIController : UIControllerBehaviour
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            UnityEngine.Time.timeScale = 0;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UnityEngine.Time.timeScale = 1;
        }
    }
}
