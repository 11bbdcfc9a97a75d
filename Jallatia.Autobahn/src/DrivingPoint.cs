using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Jallatia.Autobahn
{
    /// <summary>
    /// A point of a section's road that vehicles drive to, linked to the points that follow it.
    /// </summary>
    public class DrivingPoint : MonoBehaviour
    {
        public enum DrivingPointDirection
        {
            Forwards,
            Backwards
        }

        public enum DrivingPointFlags
        {
            None,
            VehicleEntry,
            VehicleExit
        }

        public DrivingPointFlags Flags;
        public DrivingPoint[] NextDrivingPoints;

        [CanBeNull] public Section Section => GetComponentInParent<Section>();

        /// <summary>
        /// Forwards a random point that follows this one, backwards a random point of its section that
        /// this one follows; null at a dead end.
        /// </summary>
        [CanBeNull]
        public DrivingPoint GetNextDrivingPointRandom(DrivingPointDirection direction)
        {
            if (direction == DrivingPointDirection.Forwards)
                return NextDrivingPoints.Random();
            var section = Section;
            return section
                ? section.GetComponentsInChildren<DrivingPoint>().Where(p => p.NextDrivingPoints.Contains(this)).ToArray().Random()
                : null;
        }
    }
}
