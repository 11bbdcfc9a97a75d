/*
 * Moves a plank at a fixed velocity and throws any vehicle it touches.
 */
using Jallatia.Autobahn.Driving;
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    [RequireComponent (typeof(Rigidbody))]
    public class PlankDrop : MonoBehaviour
    {
        public Vector3 Velocity = new Vector3(0, 0, 1);
        
        private Rigidbody _rigidbody;
        
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            // Overwritten on every physics step, so collisions and gravity cannot slow or deflect
            // the plank; only Velocity decides its motion.
            _rigidbody.velocity = Velocity;
        }
        
        private void OnCollisionEnter(Collision collision)
        {
            var vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                Debug.LogFormat("{0} collides with plank {1} and causes it to crash", this, vehicle);
                // ForceThrow acts only on a vehicle that has not yet broken down, so repeated
                // contacts throw it once.
                vehicle.ForceThrow();
            }
        }
    }
}
