using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// A piece of road that starts at its position and runs Length along z. Its exit points stand where
    /// the next section's entry points do.
    /// </summary>
    public class Section : MonoBehaviour
    {
        public float Length = 50f;
        [CanBeNull] public Section NextSection;
        [CanBeNull] public Section PreviousSection;

        public DrivingPoint[] EntryDrivingPoints => PointsWith(DrivingPoint.DrivingPointFlags.VehicleEntry);
        public DrivingPoint[] ExitDrivingPoints => PointsWith(DrivingPoint.DrivingPointFlags.VehicleExit);

        private DrivingPoint[] PointsWith(DrivingPoint.DrivingPointFlags flags) =>
            GetComponentsInChildren<DrivingPoint>().Where(p => p.Flags == flags).ToArray();
    }
}
