/*
 * Tilts a camera pivot toward level while this object stays in a trigger on the WallCol layer, and
 * tilts it back up once it leaves.
 */
using UnityEngine;

public class CameraPanning : MonoBehaviour {
    public Transform camPivot;
    public Vector3 currentAngle = new Vector3(335, 330, 0);
    public bool wallCollide = false;

    void Update() {
        // LerpAngle takes the shortest path, so from 335 the stored x climbs toward 360, which is
        // level. When not touching, a value such as 350 eases down toward 334 and stops once it is
        // at or below 335.
        if (wallCollide && currentAngle.x > 1f) {
            currentAngle = new Vector3(Mathf.LerpAngle(currentAngle.x, 0, Time.deltaTime * 1f), 330, 0);
            camPivot.transform.eulerAngles = currentAngle;
        } else if (!wallCollide && currentAngle.x > 335f) {
            currentAngle = new Vector3(Mathf.LerpAngle(currentAngle.x, 334f, Time.deltaTime * 2f), 330, 0);
            camPivot.transform.eulerAngles = currentAngle;
        }
    }

    void OnTriggerStay(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("WallCol")) {
            wallCollide = true;
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("WallCol")) {
            wallCollide = false;
        }
    }
}
