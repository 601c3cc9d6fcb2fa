/*
 * Shows or hides the GameObject this component is attached to.
 */
using UnityEngine;

public class Particle_Control : MonoBehaviour
{
    public Particle_Control()
    { 
    }

    public void EnableParticle(bool on = true)
    {
        gameObject.SetActive(on);
    }
}
