/*
 * Fades and then removes an object as the camera pilot passes it. The object stays untouched until
 * the pilot comes closer than distanceStartFade. After that, as the pilot moves away, the
 * material's _fade and _strength follow the distance, and the object is destroyed once the pilot
 * is beyond distanceEndFade.
 */
using UnityEngine;

public class IntroFadeOut : MonoBehaviour
{
    private Transform camPilot;
    public float distanceStartFade;
    public float distanceEndFade;
    float fadeSize;

    public float distance;
    private Material mat;
    private bool active;

    void Start()
    {
        camPilot = InstanceFinder.Find<CameraPilot>().pilotTransform;
        mat = transform.GetComponent<Renderer>().material;
        // Width of the fade band; distanceEndFade must be greater than distanceStartFade for the
        // fraction below to run from 0 to 1.
        fadeSize = distanceEndFade - distanceStartFade;
    }
    
    void Update()
    {
        distance = Vector3.Distance(camPilot.position, transform.position);
        if (active) {
            if(distance > distanceEndFade) {
                DestroyImmediate(transform.gameObject);             //-> After EndFade
            } else if (distance > distanceStartFade) {
                // Fraction across the band. With start 10, end 20 and distance 15, it gives 0.5,
                // so _fade is 0.5 and _strength is 0.75.
                float value = ((distance - distanceStartFade) / fadeSize);
                mat.SetFloat("_fade", 1.0f - value);
                mat.SetFloat("_strength", 1.5f * value);
            }
        }else {
            // The pilot must first come inside the start distance, so objects it never approaches
            // are never faded or destroyed.
            if(distance < distanceStartFade) {                      //-> After StartFade
                active = true;
            }
        }
    }
}
