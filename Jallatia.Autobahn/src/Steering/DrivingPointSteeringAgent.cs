/*
 * Moves a Rigidbody agent along a chain of driving points. Each physics step it checks whether it
 * has reached the target point, then advances the current and target points, crossing into the
 * next or previous section when the target ends a section for the travel direction, and finally
 * seeks toward the target. CurrentDrivingPoint and TargetDrivingPoint are the shared state: they
 * must be set before the first physics step and are advanced by TransitionToNextDrivingPoint,
 * which raises the change events. When the section, current point or target is missing, the agent
 * destroys its own GameObject. Subclasses hook in through AgentStart and AgentFixedUpdate, because
 * the Unity message methods are private.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Steering
{
    public abstract class DrivingPointSteeringAgent : SteeringAgent
    {
        [Serializable]
        public class DrivingPointEvent : UnityEngine.Events.UnityEvent<DrivingPointEvent.Args>
        {
            /// <summary>
            /// Payload for both change events; both points are nullable, so handlers must check
            /// them before use.
            /// </summary>
            public class Args : EventArgs
            {
                [CanBeNull] public DrivingPoint OldPoint;
                [CanBeNull] public DrivingPoint NewPoint;

                public Args(DrivingPoint oldPoint, DrivingPoint newPoint)
                {
                    OldPoint = oldPoint;
                    NewPoint = newPoint;
                }
            }
        }

        public DrivingPointEvent OnCurrentDrivingPointChanged = new DrivingPointEvent();
        public DrivingPointEvent OnTargetDrivingPointChanged = new DrivingPointEvent();

        /// <summary>
        /// Chooses the neighbour section, the set of transition points and the flag that ends a
        /// section; any value other than Forwards or Backwards makes the section helpers throw.
        /// </summary>
        public DrivingPoint.DrivingPointDirection Direction;

        /// <summary>
        /// When set, the agent skips arrival checks, transitions and seeking, but AgentFixedUpdate
        /// still runs.
        /// </summary>
        public bool DisableDrivingPointSteering;

        /// <summary>
        /// Both points must be assigned before the first FixedUpdate, otherwise the agent destroys
        /// itself on that step.
        /// </summary>
        [HideInInspector] [CanBeNull] public DrivingPoint CurrentDrivingPoint;
        [HideInInspector] [CanBeNull] public DrivingPoint TargetDrivingPoint;

        /// <summary>
        /// Read from the current point, so crossing a section boundary means replacing
        /// CurrentDrivingPoint with a point that belongs to the next section.
        /// </summary>
        [CanBeNull] public Section CurrentSection => CurrentDrivingPoint ? CurrentDrivingPoint.Section : null;

        private void Start()
        {
            Debug.LogFormat(
                "[DRIVING POINT STEERING AGENT] {4} starting in section {0} at {1} with target {2} in direction {3}",
                CurrentSection, CurrentDrivingPoint, TargetDrivingPoint, Direction, this);

            AgentStart();
        }

        private void FixedUpdate()
        {
            if (!DisableDrivingPointSteering)
            {
                // Unity's bool conversion also treats destroyed objects as missing. Returning here
                // skips AgentFixedUpdate for this step.
                if (!CurrentSection || !TargetDrivingPoint || !CurrentDrivingPoint)
                {
                    Debug.LogFormat(
                        "[DRIVING POINT STEERING AGENT] {0} reached end of road. Section: {1}, Target DP {2}, Current DP: {3}",
                        this, CurrentSection, TargetDrivingPoint, CurrentDrivingPoint);
                    Destroy(gameObject);
                    return;
                }

                var targetPosition = TargetDrivingPoint.transform.position;

                var maxTry = 0;
                // Several points can lie inside the arrival radius at once, so it advances
                // repeatedly within one step. maxTry is incremented after each transition and
                // checked with > 10, so at most 11 transitions happen before the warning. With
                // Speed 0 the radius is 0 and the agent never arrives.
                while (HasArrivedAt(targetPosition))
                {
                    TransitionToNextDrivingPoint();

                    // A null target means the end of the road. targetPosition keeps the last point
                    // reached, and the guard above destroys the agent on the next step.
                    if (!TargetDrivingPoint)
                    {
                        break;
                    }

                    targetPosition = TargetDrivingPoint.transform.position;

                    if (++maxTry > 10)
                    {
                        Debug.LogWarningFormat(
                            "[DRIVING POINT STEERING AGENT] {0} tried to transition too many times from {1} to {3} at {4} in {2}",
                            this, CurrentDrivingPoint, CurrentSection, TargetDrivingPoint, targetPosition);
                        break;
                    }
                }

                // Steer to next path
                if (Speed > 0)
                {
                    // With zero speed the agent neither arrives nor steers.
                    Steer(SeekBehaviour(targetPosition));
                }
            }

            AgentFixedUpdate();
        }

        protected virtual void AgentFixedUpdate()
        {
        }

        protected virtual void AgentStart()
        {
        }

        /// <summary>
        /// Advances one point. Either the target becomes current, or, at a section boundary, the
        /// point in the next section at the same position becomes current. A new target is then
        /// picked from that point, and the current-changed event fires before the target-changed
        /// event.
        /// </summary>
        private void TransitionToNextDrivingPoint()
        {
            if (!TargetDrivingPoint)
            {
                return;
            }

            // The target is checked rather than the current point because the target is the point
            // just reached.
            if (WillTransitionToNextSectionFromDrivingPoint(TargetDrivingPoint))
            {
                var nextSection = GetNextSection(CurrentSection);

                var dpPos = TargetDrivingPoint.transform.position;
                // Forwards searches the next section's entry points, backwards the previous
                // section's exit points; the continuation is the one within 0.1 of the reached
                // point, via AboutEquals. A missing neighbour gives an empty array and so no
                // match.
                var nextDp = GetTransitionDrivingPoints(nextSection)
                    .FirstOrDefault(p => p.transform.position.AboutEquals(dpPos, 0.1f));

                // No continuation, so the agent ends here. Destroy takes effect after the current
                // frame, and no change events are raised on this path.
                if (!nextDp)
                {
                    Destroy(gameObject);
                    // we have to fall back to the end DP here, because FixedUpdate() requires CurrentSection to reason we had reached an end point
                    CurrentDrivingPoint = TargetDrivingPoint;
                    TargetDrivingPoint = null;
                    return;
                }
                else
                {
                    // From here CurrentSection reports the new section, since it is read from the
                    // new current point.
                    var old = CurrentDrivingPoint;
                    CurrentDrivingPoint = nextDp;
                    OnCurrentDrivingPointChanged?.Invoke(new DrivingPointEvent.Args(old, CurrentDrivingPoint));
                }
            }
            else
            {
                var old = CurrentDrivingPoint;
                CurrentDrivingPoint = TargetDrivingPoint;
                OnCurrentDrivingPointChanged?.Invoke(new DrivingPointEvent.Args(old, CurrentDrivingPoint));
            }

            var oldTargetDrivingPoint = TargetDrivingPoint;

            Debug.Assert(CurrentDrivingPoint != null, nameof(CurrentDrivingPoint) + " != null");
            // The target-changed event below carries the previous target as OldPoint.
            TargetDrivingPoint = CurrentDrivingPoint.GetNextDrivingPointRandom(Direction);


            OnTargetDrivingPointChanged?.Invoke(new DrivingPointEvent.Args(oldTargetDrivingPoint, TargetDrivingPoint));
        }

        [Pure]
        private bool WillTransitionToNextSectionFromDrivingPoint([NotNull] DrivingPoint point)
        {
            // && binds tighter than ||: Forwards crosses on a VehicleExit point and Backwards on a
            // VehicleEntry point, compared by exact equality of Flags.
            return Direction == DrivingPoint.DrivingPointDirection.Forwards &&
                   point.Flags == DrivingPoint.DrivingPointFlags.VehicleExit ||
                   Direction == DrivingPoint.DrivingPointDirection.Backwards &&
                   point.Flags == DrivingPoint.DrivingPointFlags.VehicleEntry;
        }

        [NotNull]
        [Pure]
        private DrivingPoint[] GetTransitionDrivingPoints([CanBeNull] Section section)
        {
            if (!section)
            {
                return Array.Empty<DrivingPoint>();
            }

            return Direction switch
            {
                DrivingPoint.DrivingPointDirection.Forwards => section.EntryDrivingPoints,
                DrivingPoint.DrivingPointDirection.Backwards => section.ExitDrivingPoints,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        [CanBeNull]
        [Pure]
        private Section GetNextSection([CanBeNull] Section after)
        {
            if (!after)
            {
                return null;
            }

            return Direction switch
            {
                DrivingPoint.DrivingPointDirection.Forwards => after.NextSection,
                DrivingPoint.DrivingPointDirection.Backwards => after.PreviousSection,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
