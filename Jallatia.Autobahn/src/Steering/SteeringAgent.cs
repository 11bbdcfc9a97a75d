/*
 * Base for Rigidbody-driven agents. It turns a goal position or another agent into a velocity
 * change (seek, flee, pursue, evade) and applies it with Steer, which also turns the body toward
 * its new velocity. Body is fetched in Awake, so the behaviours work only from then on; subclasses
 * extend Awake through AwakeAgent.
 */
using System;
using UnityEngine;

namespace Jallatia.Autobahn.Steering
{
    [RequireComponent(typeof(Rigidbody))]
    public abstract class SteeringAgent : MonoBehaviour
    {
        [UnityEngine.Serialization.FormerlySerializedAs("DrivingSpeed")]
        public float Speed;

        [NonSerialized]
        public Rigidbody Body;

        public float ArrivalRadiusScale = 5;
        /// <summary>
        /// Grows with speed: Speed 20 and scale 5 give a 4-unit radius.
        /// </summary>
        public float ArrivalRadius => Speed / ArrivalRadiusScale;
        public float RotationSpeed = 1;

        private void Awake()
        {
            Body = GetComponent<Rigidbody>();
            AwakeAgent();
        }

        protected virtual void AwakeAgent()
        {
        }

        protected bool HasArrivedAt(Vector3 point)
        {
            return Vector3.Distance(Body.position, point) < ArrivalRadius;
        }

        protected Vector3 SeekBehaviour(Vector3 goal)
        {
            // Example: at the origin with goal (10,0,0), Speed 5 and velocity (0,0,3), desired is
            // (5,0,0) and the force is (5,0,-3); Steer adds it, so the velocity becomes exactly
            // (5,0,0).
            var desiredVelocity = (goal - Body.position).normalized * Speed;
            return desiredVelocity - Body.velocity;
        }

        protected Vector3 FleeBehaviour(Vector3 from)
        {
            // Flipped, the seek result adds the velocity back, so it is taken off twice to head away at Speed.
            return SeekBehaviour(from) * -1 - Body.velocity * 2;
        }

        protected Vector3 PursueBehaviour(SteeringAgent target)
        {
            // Where the target will be by the time this agent covers the distance to it at its speed.
            var predictionTime = Vector3.Distance(Body.position, target.Body.position) / Speed;
            var interceptPoint = target.Body.position + target.Body.velocity * predictionTime;

            return SeekBehaviour(interceptPoint);
        }

        protected Vector3 EvadeBehaviour(SteeringAgent from)
        {
            return PursueBehaviour(from) * -1 - Body.velocity * 2;
        }

        protected void Steer(Vector3 force)
        {
            // The force is added straight to the velocity with no mass or time scaling, so a seek
            // result replaces the velocity in one step.
            var vel = Body.velocity;
            vel += force;
            Body.velocity = vel;

            // Rotation is skipped at zero velocity, where LookRotation has no direction. Slerp
            // moves the fraction RotationSpeed times the frame delta toward the travel direction,
            // clamped at 1.
            if (vel.sqrMagnitude > 0)
            {
                var lookAt = Quaternion.LookRotation(vel);
                var newRot = Quaternion.Slerp(Body.rotation, lookAt, RotationSpeed * Time.deltaTime);
                Body.MoveRotation(newRot);
            }
        }
    }
}
