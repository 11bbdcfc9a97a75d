/*
 * Launches a grenade with a one-time velocity change. When it strikes a vehicle, it explodes every
 * vehicle within ExplosionRadius and the struck vehicle itself, removes itself, and spawns an
 * effect scaled by the radius.
 */
using Jallatia.Autobahn.Driving;
using UnityEngine;

namespace Jallatia.Autobahn.ItemSystem
{
    [RequireComponent (typeof(Rigidbody))]
    public class GrenadeDrop : MonoBehaviour
    {
        public Vector3 Velocity = new Vector3(0, 0, 1);
        public float ExplosionRadius = 25f;
        
        private Rigidbody _rigidbody;

        public GameObject ExplodeFx;
        
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
        }

        private void Start()
        {
            // VelocityChange applies Velocity directly, ignoring mass, and only once at start;
            // after that, gravity and collisions move the grenade freely.
            _rigidbody.AddForce(Velocity, ForceMode.VelocityChange);
        }
        
        private void OnCollisionEnter(Collision collision)
        {
            // Hits on anything other than a vehicle are ignored, so the grenade keeps flying or
            // bouncing.
            var vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                foreach (var hit in Physics.OverlapSphere(transform.position, ExplosionRadius))
                {
                    var struckVehicle = hit.GetComponent<Vehicle>();
                    if (struckVehicle)
                    {
                        Debug.LogFormat("{0} collides with grande {1} and causes it to explode", struckVehicle, this);
                        struckVehicle.ForceExplode();
                    }
                }
                
                // If the struck vehicle was already among the overlap hits, this second call just
                // returns false.
                vehicle.ForceExplode();
                Destroy(gameObject);
                // Destroy is deferred to the end of the frame, so transform.position is still
                // valid here.
                var fx = Instantiate(ExplodeFx, transform.position, Quaternion.identity);
                
                // Multiplies the prefab's scale by the radius; with 25, a scale of 1 becomes 25.
                fx.transform.localScale *= ExplosionRadius;
            }
        }
    }
}
