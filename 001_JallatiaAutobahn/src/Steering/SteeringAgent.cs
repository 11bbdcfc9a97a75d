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
        /// The radius grows with speed so fast vehicles switch targets earlier; e.g. Speed 20 with
        /// scale 5 gives a radius of 4.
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
            // Returns the velocity change needed to head straight at the goal at full speed.
            var desiredVelocity = (goal - Body.position).normalized * Speed;
            return desiredVelocity - Body.velocity;
        }

        protected Vector3 FleeBehaviour(Vector3 from)
        {
            return SeekBehaviour(from) * -1;
        }

        protected Vector3 PursueBehaviour(SteeringAgent target)
        {
            // Uses velocity times Speed, and subtracts rather than adds, so this point lies behind
            // the target, not ahead of it.
            var interceptPoint = target.Body.position - target.Body.velocity * target.Speed;

            return SeekBehaviour(interceptPoint);
        }

        protected Vector3 EvadeBehaviour(SteeringAgent from)
        {
            return PursueBehaviour(from) * -1;
        }

        protected void Steer(Vector3 force)
        {
            var vel = Body.velocity;
            vel += force;
            Body.velocity = vel;

            // LookRotation of a zero vector is undefined, so rotation is skipped when the body is
            // at rest.
            if (vel.sqrMagnitude > 0)
            {
                var lookAt = Quaternion.LookRotation(vel);
                // The turn fraction is RotationSpeed times the frame time; e.g. 1 × 0.02 turns 2%
                // of the way toward the heading each step.
                var newRot = Quaternion.Slerp(Body.rotation, lookAt, RotationSpeed * Time.deltaTime);
                Body.MoveRotation(newRot);
            }
        }
    }
}
