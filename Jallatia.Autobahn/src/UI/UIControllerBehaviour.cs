/*
 * Base for UI controllers: runs the overridable SetupUI once from Unity's Start, where subclasses
 * wire their controls.
 */
using UnityEngine.EventSystems;

namespace Jallatia.Autobahn.UI
{
    public class UIControllerBehaviour : UIBehaviour
    {
        protected override void Start()
        {
            SetupUI();
        }

        protected virtual void SetupUI()
        {
        }
    }
}
