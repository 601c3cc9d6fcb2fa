/*
 * Turns a health bar every frame to face the object named GameCam, which is found once at Start.
 */
using UnityEngine;

public class Healthbar : MonoBehaviour
{
    public GameObject gameCam;

    void Start() {
        gameCam = GameObject.Find("GameCam");
    }

    void Update()
    {
        transform.LookAt(gameCam.transform.position);
    }
}
