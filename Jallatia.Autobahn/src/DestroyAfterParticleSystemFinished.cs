/*
 * Destroys its own GameObject on the first frame where System is unset or destroyed or IsAlive
 * reports it has finished.
 */
using UnityEngine;

namespace Jallatia.Autobahn
{
    public class DestroyAfterParticleSystemFinished : MonoBehaviour
    {
        public ParticleSystem System;
        
       private void Update()
       {
           if (!System || !System.IsAlive())
           {
               Destroy(gameObject);
           }
       }
    }
}
