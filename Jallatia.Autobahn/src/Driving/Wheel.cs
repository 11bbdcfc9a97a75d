/*
 * Models a wheel that can come off its vehicle. About once a second it rolls against PlopChance.
 * When it plops, it breaks down its parent vehicle, detaches, and becomes a loose rigidbody with a
 * random impulse that is removed after 20 seconds. Hitting a vehicle breaks that vehicle down, and
 * hitting a character makes it stagger.
 */
using Jallatia.Autobahn.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Driving
{
    public class Wheel : MonoBehaviour
    {
        public bool IsPlopped =false;
        public float PlopChance = 0.001f;

        private float _time;

        void OnCollisionEnter(Collision collision)
        {
            var vehicle = collision.gameObject.GetComponent<Vehicle>();
            if (vehicle)
            {
                Debug.LogFormat("Wheel {0} hit vehicle {1} causing it to break down", this, vehicle);
                vehicle.ForceBreakdown();
            }

            var character = collision.gameObject.GetComponent<Character>();
            if (character)
            {
                Debug.LogFormat("Wheel {0} hit character {1} causing it to stagger", this, character);
                character.ForceStagger();
            }
        }

        public void ForcePlop()
        {
            // Guard so that a second call cannot break down another vehicle or add a second
            // Rigidbody.
            if (IsPlopped)
            {
                return;
            }

            Debug.LogFormat("Wheel {0} plopped", this);

            IsPlopped = true;
            // The breakdown must happen before unparenting, while GetComponentInParent can still
            // find the vehicle.
            GetComponentInParent<Vehicle>().ForceBreakdown();
            transform.SetParent(null);
            gameObject.AddComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-10f, 10f),Random.Range(-10f, 10f),Random.Range(-10f, 10f)), ForceMode.Impulse);
            gameObject.AddComponent<DestroyAfter>().Seconds = 20;
        }

        void Update()
        {
            _time += Time.deltaTime;
            // Adding up time and subtracting whole seconds gives one roll per elapsed second at
            // any frame rate. At the default 0.001, a wheel plops on average once per 1000
            // seconds.
            if (_time > 1f)
            {
                _time -= 1f;
                if (Random.Range(0f, 1f) < PlopChance)
                {
                    ForcePlop();
                }
            }
        }
    }
}
