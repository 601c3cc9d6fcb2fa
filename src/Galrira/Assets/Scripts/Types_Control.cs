using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System;

//////////////////////////////////
// Class for: Information of Elemental resiatance

[Serializable]
public class ResistanceClass
{
    public eDamageType type;
    public float strength;
}

[Serializable]
public class ModClass
{
    public eEnemyMod type;

    // Modifier but Duration based information
    public float value;
    public float duration;
    public float startTime;
}

public class LightFlicker : MonoBehaviour
{
    private Light flickerLight;
    public float range;                     // Range of light
    public float intensity;                 // Intensity of light
    public float speed;                     // Speed of flickering
    public float turbulence;                // Range of flickering
    private float rangeAdd;                 // Add value for flickering
    private float intensityAdd;              // Add value for flickering
    private float lastTime;                 // Time of last flicker 
    private bool active = false;            // default value for inactive light animation effect

    private void Start()
    {
        flickerLight = GetComponent<Light>();
        // On Android and iOS the light is vertex-lit and active stays false, so it never flickers
        // there.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            flickerLight.renderMode = LightRenderMode.ForceVertex;
        }
        else
        {
            flickerLight.renderMode = LightRenderMode.ForcePixel;
            active = true;
        }
    }

    private void Update()
    {
        if (!active) return;

        // speed is the number of seconds between new random offsets, so a larger value flickers
        // more slowly.
        if (Time.time - lastTime > speed)
        {
            lastTime = Time.time;
            intensityAdd = UnityEngine.Random.Range(-turbulence, turbulence);
        }

        // A lerp by deltaTime moves about 1.7% of the gap per frame at 60 fps, which smooths each
        // jump.
        flickerLight.intensity = Mathf.Lerp(flickerLight.intensity, intensity + intensityAdd, Time.deltaTime);
        flickerLight.range = Mathf.Lerp(flickerLight.range, range + intensityAdd, Time.deltaTime);
    }
}
