/*
 * Drives an AI road vehicle along driving points through its steering base class, slows it for
 * whatever is ahead, sets its blinkers, and lets it be exploded, broken down or thrown. Each
 * physics step takes one of two paths. A broken-down vehicle drifts to a roadside point, levels
 * out and is then released to physics. Otherwise the vehicle probes forward with raycasts, eases
 * Speed toward the slowest agent ahead, and hands control to the base class. Blinkers are
 * recomputed whenever the target driving point changes and when a breakdown starts. ForceExplode
 * and ForceBreakdown act only once per vehicle and report whether they did.
 */
using JetBrains.Annotations;
using Jallatia.Autobahn.Generic;
using Jallatia.Autobahn.Steam;
using Jallatia.Autobahn.Steering;
using UnityEngine;

namespace Jallatia.Autobahn.Driving
{
    public class Vehicle : DrivingPointSteeringAgent
    {
        /// <summary>
        /// Supplies the section that follows a given one; the result may be null.
        /// </summary>
        public interface ISectionProvider
        {
            [CanBeNull]
            Section GetNextSection(Section after);
        }

        public LayerMask AccelerationEmergencyDistanceLayerMask;
        public float Acceleration = 10f;
        /// <summary>
        /// Length of each forward probe ray; agents farther away than this are not seen.
        /// </summary>
        public float AccelerationDistance = 15f;
        /// <summary>
        /// A hit closer than this sets the target speed to zero and makes the hit agent or
        /// character a honk target.
        /// </summary>
        public float AccelerationEmergencyDistance = 4f;
        public ISectionProvider SectionProvider;
        public GameObject ExplosionFxPrefab;
        public GameObject BreakDownFxPrefab;
        public Indicator[] LeftBlinkers;
        public Indicator[] RightBlinkers;
        public Horn Horn;
        /// <summary>
        /// Not serialized, so the breakdown state is never stored in scenes or prefabs.
        /// </summary>
        [System.NonSerialized]
        public bool BrokenDown;

        /// <summary>
        /// Five ray origins at half a unit up, spread sideways from -1.5 to 1.5, so the forward
        /// probe covers the vehicle's width and not only its centre line.
        /// </summary>
        private Vector3[] _slowDownOffsets = new[] {new Vector3(-1.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0, 0.5f, 0), new Vector3(0.5f, 0.5f, 0),new Vector3(1.5f, 0.5f, 0)};
        private Vector3 _brokenDownMoveTo;
        private float _blinkerDirection;
        /// <summary>
        /// Cruising speed that each forward probe starts from before lowering it for traffic ahead.
        /// </summary>
        private float _ownSpeed;
        [UnityEngine.SerializeField]
        DrivingPoint _inspectorOnlyInitialDrivingPoint;

        private bool _destroyed = false;
        /// <summary>
        /// Seconds spent broken down; the drift toward the roadside stops after 2.5 seconds.
        /// </summary>
        private float _brokenDownSince = 0f;
        
        protected override void AwakeAgent()
        {
            // Only a vehicle with an inspector-assigned start point takes this branch. Clearing
            // the field afterwards keeps a second wake from resetting its driving points.
            if (_inspectorOnlyInitialDrivingPoint)
            {
                Debug.LogFormat("Awaking inspector vehicle {0} at {1}", this, transform.position);
                CurrentDrivingPoint = _inspectorOnlyInitialDrivingPoint;
                TargetDrivingPoint = _inspectorOnlyInitialDrivingPoint;
                SectionProvider = FindObjectOfType<WorldGenerator>();

                _inspectorOnlyInitialDrivingPoint = null; //now that we have changed the driving points, we need to set the object to not be used anymore
            }

            // Records the configured Speed before AdjustSpeedForVehicleInFront starts lowering it,
            // so the cruising speed can be returned to.
            _ownSpeed = Speed;
            OnTargetDrivingPointChanged.AddListener(evt => UpdateBlinkers());
        }

        protected override void AgentFixedUpdate()
        {
            if (BrokenDown)
            {
                // Turning off driving-point steering stops the base class from pulling the vehicle
                // back into its lane while it drifts aside.
                DisableDrivingPointSteering = true;
                _brokenDownSince += Time.deltaTime;
                var euler = transform.eulerAngles;
                // Brings pitch and roll back toward zero at 100 degrees per second while keeping
                // the heading, so the car settles upright.
                transform.eulerAngles = Vector3.MoveTowards(euler, new Vector3(0, euler.y, 0), Time.deltaTime * 100f);
                // Seeks the roadside point until it arrives or 2.5 seconds pass. After that, all
                // rigidbody constraints are removed and physics takes over.
                if (!HasArrivedAt(_brokenDownMoveTo) && _brokenDownSince < 2.5f)
                {
                    Steer(SeekBehaviour(_brokenDownMoveTo));
                }
                else
                {
                    Body.constraints = RigidbodyConstraints.None;
                }
            }
            else
            {
                AdjustSpeedForVehicleInFront();
                base.AgentFixedUpdate();
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Touching any vehicle explodes this one. The other vehicle receives its own collision
            // callback as well.
            var vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                Debug.LogFormat("{0} collides with vehicle {1} and causes it to explode", this, vehicle);
                ForceExplode();
            }

            // The achievement counts only when ForceExplode returns true, so a vehicle that was
            // already destroyed is not counted again.
            var police = collision.gameObject.GetComponent<Police>();
            if (police)
            {
                Debug.LogFormat("{0} collides with police {1} and causes it to explode", this, police);
                if (ForceExplode())
                {
                    SteamAchievements.Instance.VehiclesDestroyedByPolice.Current++;
                }
            }
        }

        /// <summary>
        /// Casts one ray per offset. The target speed starts at the cruising speed, drops to the
        /// speed of the slowest agent hit, and becomes zero if any agent is within the emergency
        /// distance. Speed then eases toward that target. Returns the slowest agent found, or this
        /// vehicle if none was slower. Example: cruising 30 with agents hit at 25 and 20, both
        /// beyond 4 units, gives a target of 20; one hit at 3 units gives 0.
        /// </summary>
        [NotNull]
        SteeringAgent AdjustSpeedForVehicleInFront()
        {
            SteeringAgent found = this;
            float speed = _ownSpeed;
            foreach (var offset in _slowDownOffsets)
            {
                // Only decides whether the yellow "clear road" debug ray is drawn.
                bool shouldAccelerateAfter = true;
                Object hit = null;
                if (Physics.Raycast(Body.position + offset, Body.transform.forward, out var raycast, AccelerationDistance, AccelerationEmergencyDistanceLayerMask))
                {
                    var hitVehicle = raycast.collider.GetComponent<SteeringAgent>();
                    var hitCharacter = raycast.collider.GetComponent<Character>();
                    if (hitVehicle)
                    {
                        if (hitVehicle.Speed < speed)
                        {
                            found = hitVehicle;
                            speed = hitVehicle.Speed;
                        }

                        // Once zeroed, the target stays zero for the rest of this step, because
                        // later rays can only lower it.
                        if (raycast.distance < AccelerationEmergencyDistance)
                        {
                            speed = 0;
                            shouldAccelerateAfter = false;
                            Debug.DrawRay(Body.position + offset, Body.transform.forward * raycast.distance, Color.red, Time.deltaTime);
                        }
                        else
                        {
                            shouldAccelerateAfter = false;
                            Debug.DrawRay(Body.position + offset, Body.transform.forward * raycast.distance, Color.green, Time.deltaTime);
                        }
                    }

                    // A character or agent inside the emergency distance becomes the honk target;
                    // a character wins when the collider carries both components.
                    if (hitCharacter || hitVehicle)
                    {
                        if (raycast.distance < AccelerationEmergencyDistance)
                        {
                            hit = hitCharacter ? hitCharacter : hitVehicle;
                        }
                    }
                }

                // The horn is optional. Its timeout keeps the five rays from honking more than
                // once per window.
                if (Horn && hit && Horn.TryHonk())
                {
                    Debug.LogFormat("Vehicle {0} honking at {1}", this, hit);
                }
                
                if (shouldAccelerateAfter)
                {
                    Debug.DrawRay(Body.position + offset, Body.transform.forward * AccelerationDistance, Color.yellow, Time.deltaTime);
                }
            }

            // Smooths Speed toward the target: with Acceleration 10 and a 0.02 s step, Speed
            // closes 20% of the gap each step. If Acceleration times the step reaches 1, Lerp
            // clamps and Speed snaps straight to the target.
            Speed = Mathf.Lerp(Speed, speed, Acceleration * Time.deltaTime);

            return found;
        }

        /// <summary>
        /// Sets the blinkers from the side of the current point's heading on which the target point
        /// lies. A breakdown lights both sides as hazard lights.
        /// </summary>
        void UpdateBlinkers()
        {
            if (TargetDrivingPoint)
            {
                var selfPoint = CurrentDrivingPoint ? CurrentDrivingPoint.transform : transform;
                var point = TargetDrivingPoint.transform;
                // A result above 1 lights the left blinkers and below -1 the right; anything in
                // between lights neither.
                _blinkerDirection = JallatiaVector3.AngleDir(selfPoint.forward, point.position - selfPoint.position, selfPoint.up);
            }
            else
            {
                _blinkerDirection = 0;
            }

            foreach (var blinker in LeftBlinkers)
            {
                blinker.Blinking = BrokenDown || _blinkerDirection > 1f;
            }

            foreach (var blinker in RightBlinkers)
            {
                blinker.Blinking = BrokenDown || _blinkerDirection < -1f;
            }

            if (LeftBlinkers.Length > 0 && RightBlinkers.Length > 0)
            {
                var left = LeftBlinkers[0];
                var right = RightBlinkers[0];
                // When both sides blink, the right blinkers are synced to the first left one so
                // the hazard lights flash together.
                if (left.Blinking && right.Blinking) //if leaving emergency, synchronize lights
                {
                    left.SyncIndicator(RightBlinkers);
                }
            }
        }

        /// <summary>
        /// Destroys the vehicle
        /// </summary>
        public bool ForceExplode()
        {
            if (_destroyed)
            {
                return false;
            }

            _destroyed = true;
            // The effect is created unparented at the body's pose, so it outlives the destroyed
            // vehicle.
            var fx = Instantiate(ExplosionFxPrefab, Body.position, Body.rotation);
            fx.name = ExplosionFxPrefab.name + " - " + name;
            Destroy(gameObject);
            return true;
        }

        public bool ForceBreakdown(Vector3? at = null)
        {
            if (BrokenDown)
            {
                return false;
            }

            BrokenDown = true;
            // Changing the layer decides which raycasts and collisions still see the vehicle, for
            // example whether other vehicles' probe mask includes it.
            gameObject.layer = LayerMask.NameToLayer("AutobahnBrokenVehicle");
            // This effect is parented to the vehicle, so it moves with it and is removed with it.
            var fx = Instantiate(BreakDownFxPrefab, Body.position, Body.rotation, transform);
            fx.name = BreakDownFxPrefab.name + " - " + name;
            // The default roadside point is 15 units to the left or right at random and 0 to 14
            // units back, because the int Range excludes its maximum; Range(0,2) returning 0 picks
            // -15.
            _brokenDownMoveTo = at ?? Body.position + new Vector3(Random.Range(0, 2) == 0 ? -15 : 15, 0, Random.Range(-15, 0));
            UpdateBlinkers();
            return true;
        }

        public bool ForceThrow()
        {
            // Only a fresh breakdown receives the impulse; a vehicle that is already broken down
            // is not thrown again.
            if (ForceBreakdown())
            {
                Body.constraints = RigidbodyConstraints.None;
                // A random impulse of 10 to 50 upward and up to ±20 on each horizontal axis, with
                // all constraints released so the vehicle can tumble.
                Body.AddForce(new Vector3(Random.Range(-20f, 20f), Random.Range(10f, 50f), Random.Range(-20f, 20f)), ForceMode.Impulse);
                return true;
            }

            return false;
        }
    }
}
