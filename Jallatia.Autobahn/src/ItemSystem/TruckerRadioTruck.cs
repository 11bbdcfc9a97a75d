/*
 * Runs a summoned truck that first chases a character with driving-point steering off, then joins
 * normal traffic. While chasing, Update eases Speed toward the character's expected speed plus the
 * truck's own base speed plus CatchUpSpeed. Each physics step meanwhile moves the body along z
 * toward a point OffsetRequired ahead of the character. Once it reaches that point, the truck
 * turns steering back on, leaves only X and Z rotation frozen, toggles the optional object and
 * starts from the nearest driving point. Its collisions explode vehicles and push characters into
 * another lane.
 */
using JetBrains.Annotations;
using Jallatia.Autobahn.Driving;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.Steering;
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    public class TruckerRadioTruck : DrivingPointSteeringAgent
    {
        [CanBeNull] public Character AdjustingSpeedTo;
        public float OffsetRequired = 10f;
        public float SpeedChange = 2f;
        /// <summary>
        /// Base Speed captured in AwakeAgent and added on top of the followed character's speed.
        /// </summary>
        float _ownSpeed = 0f;
        public float CatchUpSpeed = 0f;
        [CanBeNull] public GameplayToggle ToggleAfterCatchUp;

        /// <summary>
        /// Example: the character expects 30, own speed is 5, CatchUpSpeed is 10, giving 45 while
        /// catching up and 35 afterwards.
        /// </summary>
        float TargetSpeed => (AdjustingSpeedTo ? AdjustingSpeedTo.CurrentExpectedSpeed : 0f) + _ownSpeed + (DisableDrivingPointSteering ? CatchUpSpeed : 0f);
        /// <summary>
        /// Zero when there is no target; the catch-up branch runs only with AdjustingSpeedTo set.
        /// </summary>
        float OffsetTarget => AdjustingSpeedTo == null ? 0f : AdjustingSpeedTo.transform.position.z + OffsetRequired;

        protected override void AwakeAgent()
        {
            base.AwakeAgent();
            // Steering is disabled here, before any physics step, so the truck starts in catch-up
            // mode.
            DisableDrivingPointSteering = true;
            _ownSpeed = Speed;
        }

        void Start()
        {
            // Jumps straight to the target speed on the first frame; after that, Update changes
            // Speed by at most SpeedChange per second.
            Speed = TargetSpeed;
        }

        void Update()
        {
            Speed = Mathf.MoveTowards(Speed, TargetSpeed, SpeedChange * Time.deltaTime);
        }

        protected override void AgentFixedUpdate()
        {
            base.AgentFixedUpdate();
            if (DisableDrivingPointSteering && AdjustingSpeedTo)
            {
                var position = Body.position;
                // The aim point lies Speed units beyond the offset target so the move can carry
                // the truck across the line that ends catch-up. x is kept and y is pinned to 0.
                var target = new Vector3(position.x, 0, OffsetTarget + Speed);
                // Moves at most Speed times the fixed step each physics step, for example 45 ×
                // 0.02 = 0.9 units.
                var moveTo = Vector3.MoveTowards(position, target, Speed * Time.fixedDeltaTime);
                Body.MovePosition(moveTo);
                Debug.LogFormat("[TRUCKER RADIO TRUCK] Catching up - Own position is {0}, offset target is {1}", transform.position.z, OffsetTarget);
                if (transform.position.z >= OffsetTarget)
                {
                    DisableDrivingPointSteering = false;
                    // Only X and Z rotation stay frozen, so the truck can turn while it follows
                    // driving points.
                    Body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                    if (ToggleAfterCatchUp)
                    {
                        ToggleAfterCatchUp.Toggle();
                    }

                    // A linear search over every DrivingPoint in the scene, run once at the
                    // hand-over.
                    var allDrivingPoints = FindObjectsOfType<DrivingPoint>();
                    DrivingPoint closest = null;
                    var distance = float.MaxValue;
                    foreach (var point in allDrivingPoints)
                    {
                        var pointDistance = Vector3.Distance(transform.position, point.transform.position);
                        if (pointDistance < distance)
                        {
                            closest = point;
                            distance = pointDistance;
                        }
                    }

                    CurrentDrivingPoint = closest;
                    // Takes a backwards successor. If the closest point has none, the target falls
                    // back to the closest point itself, which is null when the scene has no
                    // driving points.
                    TargetDrivingPoint = closest ? closest.GetNextDrivingPointRandom(DrivingPoint.DrivingPointDirection.Backwards) : null;
                    if (!TargetDrivingPoint)
                    {
                        TargetDrivingPoint = closest;
                    }
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                vehicle.ForceExplode();
            }

            var character = collision.gameObject.GetComponent<Character>();
            if (character)
            {
                // The direction comes from the sign of the truck's x: positive x gives -1, zero or
                // negative gives 1.
                var laneDirection = transform.position.x > 0 ? -1 : 1;
                character.SwitchLane(laneDirection, true);
            }
        }
    }
}
