/*
 * A ScrollRect whose scrollbar handles can keep a set size instead of one that follows the
 * content. The base class sets scrollbar sizes during its own LateUpdate and Rebuild. So each
 * override calls the base first and then overwrites the size, per axis, only when that scrollbar
 * is assigned and its Fix flag is on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jallatia.Autobahn.UI
{
    public class FixedSizeScrollRect : ScrollRect
    {
        /// <summary>
        /// Scrollbar size is the handle's fraction of the track, from 0 to 1, so 0.1 makes the
        /// handle a tenth of the track.
        /// </summary>
        public float FixedVerticalSize = 0.1f;
        public float FixedHorizontalSize = 0.1f;
        public bool FixVerticalSize;
        public bool FixHorizontalSize;

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (verticalScrollbar && FixVerticalSize)
                verticalScrollbar.size = FixedVerticalSize;
            if (horizontalScrollbar && FixHorizontalSize)
                horizontalScrollbar.size = FixedHorizontalSize;
        }

        public override void Rebuild(CanvasUpdate executing)
        {
            base.Rebuild(executing);
            if (verticalScrollbar && FixVerticalSize)
                verticalScrollbar.size = FixedVerticalSize;
            if (horizontalScrollbar && FixHorizontalSize)
                horizontalScrollbar.size = FixedHorizontalSize;
        }
    }
}
