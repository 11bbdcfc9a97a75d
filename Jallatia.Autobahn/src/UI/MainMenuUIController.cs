/*
 * A UI controller whose SetupUI does nothing, not even the base class's setup.
 */
namespace Jallatia.Autobahn.UI
{
    public class MainMenuUIController : UIControllerBehaviour
    {
        protected override void SetupUI()
        {
        }
    }
}
