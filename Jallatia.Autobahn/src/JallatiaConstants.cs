/*
 * Holds shared gameplay constants.
 */
namespace Jallatia.Autobahn
{
    public static class JallatiaConstants
    {
        /// <summary>
        /// World units across one lane; the item handlers multiply lane offsets by it.
        /// </summary>
        public const float LANE_WIDTH = 5f;
    }
}
