using UnityEngine;

namespace LanlerelAnimations
{
    /// <summary>Simple Script for turning on/off the Fire Breath.
    /// it turns on/off the particle emission when activated</summary>
    public class FireBreath : MonoBehaviour
    {
        private ParticleSystem.EmissionModule emission;

        void Start()
        {
            // The module is a struct, but assigning through this copy still changes the particle
            // system.
            emission = GetComponent<ParticleSystem>().emission;
            // Emission starts off until Activate(true) sets it to 500 per second.
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
        }

        public void Activate(bool value)
        {
            if (value)
            {
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(500f);
            }
            else
            {
                emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
            }
        }
    }
}
