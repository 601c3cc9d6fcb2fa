/*
 * Plays a one-shot shader effect. StartEffect turns off shadows on goEffect, resets the material's
 * _dynamic, starts the optional particle system and arms Update. Update then moves value by
 * speedValue per second and writes it to _dynamic until it drops below endValue. Update relies on
 * the material that StartEffect fetches.
 */
using UnityEngine;

public class SpecialEffect : MonoBehaviour
{
    public GameObject goEffect;
    public ParticleSystem particleEffect;
    Material dynamicMat;
    public float startValue;
    public float endValue;
    public float speedValue;
    public float value;
    public bool active;

    void Update()
    {
        if (active) {
            value += speedValue * Time.deltaTime;
            // Stops on the first frame value falls below endValue, without writing that value.
            // With a negative speedValue, for example from 1 to 0 at -2 per second, the effect
            // lasts about half a second.
            if (value < endValue) {
                active = false;
            } else {
                dynamicMat.SetFloat("_dynamic", value);
            }
        }
    }

    public void StartEffect() {
        active = true;
        goEffect.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        dynamicMat = goEffect.GetComponent<Renderer>().material;
        // Reset to 0 here, then overwritten by the first Update.
        dynamicMat.SetFloat("_dynamic", 0.0f);
        value = startValue;

        if(particleEffect != null) {
            particleEffect.GetComponent<ParticleSystem>().Play();
        }
    }
}
