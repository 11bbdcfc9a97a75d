/*
 * Hides or shows the blood particle effect according to the ReducedViolence setting, through the
 * callback given to Use: a true value sets the renderer mode to None so no particles are drawn,
 * and false sets Mesh rendering.
 */
using UnityEngine;

namespace Jallatia.Autobahn
{
    public class AdjustViolenceToSetting : MonoBehaviour
    {
        public ParticleSystem bloodFX;
        
        void Awake()
        {
            Settings.Instance.ReducedViolence.Use(setting =>
            {
                ParticleSystemRenderer particleSystemRenderer = bloodFX.GetComponent<ParticleSystemRenderer>();
                if (setting)
                {
                    particleSystemRenderer.renderMode = ParticleSystemRenderMode.None;
                }
                else
                {
                    particleSystemRenderer.renderMode = ParticleSystemRenderMode.Mesh;
                }
            });
        }
    }
}
