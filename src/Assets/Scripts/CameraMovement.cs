/*
 * Each frame eases this object toward the player's position, at a rate of speed times frame time.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {
    public Player_Control playerControl;
    public float speed;

    void Update() {
        if (playerControl != null) {
            transform.position = Vector3.Lerp(transform.position, playerControl.transform.position, Time.deltaTime * speed);
        }

    }
}
