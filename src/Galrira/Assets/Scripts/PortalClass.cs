/*
 * Scales a portal's child body open and shut and plays its sounds. Initialize must run first,
 * since it finds the game control and the child carrying textureSheet_anim and adds two 3D audio
 * sources. InitOpen or InitClose set a flag that Update follows each frame, easing the body's
 * scale toward a target. ready is false while a phase runs and turns true when it ends, and
 * closing ends by destroying the whole GameObject.
 */
using UnityEngine;

// Portal that scales open and closed with sound
public class PortalClass : MonoBehaviour
{
    public Game_Control gameControl;
    public Transform body;

    public bool open;
    public bool close;
    public bool ready;

    public float speed;
    public float maxSize;

    public AudioClip sfxOpen;
    public AudioClip sfxClose;
    public AudioClip sfxLoop;
    public AudioSource[] thisAudio;         // 0: open/close, 1: loop

    public Vector3 endSize;
    public Vector3 startSize;

    public void Initialize()
    {
        startSize = new Vector3(0f, 0f, 0f);
        endSize = new Vector3(2.1f, 1f, 2.1f);
        gameControl = InstanceFinder.Find<Game_Control>();
        body = transform.GetComponentInChildren<textureSheet_anim>().transform;
        body.localScale = new Vector3(0f, 1f, 0f);

        thisAudio = new AudioSource[2];
        for (int i = 0; i < 2; i++)
        {
            thisAudio[i] = gameObject.AddComponent<AudioSource>();
            thisAudio[i].outputAudioMixerGroup = gameControl.mixerGame;
            thisAudio[i].playOnAwake = false;
            thisAudio[i].spatialBlend = 1f;
            // Linear rolloff with these distances gives full volume within 1 unit and silence
            // beyond 5.
            thisAudio[i].rolloffMode = AudioRolloffMode.Linear;
            thisAudio[i].minDistance = 1f;
            thisAudio[i].maxDistance = 5f;
        }
        thisAudio[1].clip = sfxLoop;
        thisAudio[1].loop = true;
    }

    private void Update()
    {
        if (open)
        {
            body.localScale = Vector3.Lerp(body.localScale, endSize, speed * Time.deltaTime);
            // Lerp only approaches endSize.x of 2.1, so maxSize must be below 2.1 or opening never
            // finishes.
            if (body.localScale.x >= maxSize)
            {
                open = false;
                ready = true;
                thisAudio[1].Play();
            }
        }
        else if (close)
        {
            // Closing eases four times faster, and the 0.1 threshold ends it because lerp never
            // quite reaches zero.
            body.localScale = Vector3.Lerp(body.localScale, startSize, speed * 4f * Time.deltaTime);
            if (body.localScale.x <= 0.1f)
            {
                close = false;
                ready = true;
                Destroy(gameObject);
            }
        }
    }

    public void InitOpen()
    {
        open = true;
        close = false;
        thisAudio[0].clip = sfxOpen;
        thisAudio[0].Play();
        ready = false;
    }

    public void InitClose()
    {
        close = true;
        open = false;
        thisAudio[0].clip = sfxClose;
        thisAudio[0].Play();
        thisAudio[1].Stop();
        ready = false;
    }
}
