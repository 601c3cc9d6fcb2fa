/*
 * Drives a scripted enemy whose behaviour depends on how far the camera pilot has advanced along
 * its nodes. Start caches the pilot and the Animator, and Update compares the pilot's nodeIndex
 * with activateOnNode. The enemy walks forward and plays periodic agro animations from that node
 * on, freezes three nodes later, and destroys itself five nodes later. While walking it snaps to
 * the floor height on layer 8 each frame.
 */
using UnityEngine;

public class EnemyRemote : MonoBehaviour {                 //Entity-Script

    /// <summary>
    /// Pilot node index at which this enemy starts acting. The freeze and destroy thresholds are
    /// offsets of 3 and 5 from it.
    /// </summary>
    public int activateOnNode;
    private CameraPilot camPilot;
    private Animator animator;

    public float walkSpeed;
    public float agroTime;
    private float startTime;
    private bool agro;
    private float agroStart;

    /// <summary>
    /// The floor linecast hits only physics layer 8.
    /// </summary>
    private LayerMask maskFloorCol = 1 << 8;
    private RaycastHit colHit = new RaycastHit();
    /// <summary>
    /// Offset for a linecast that runs from 10 units above the enemy to 10 units below it.
    /// </summary>
    private Vector3 colGoal = new Vector3(0, 10, 0);

    //Initialization ************************
    void Start() {
        camPilot = InstanceFinder.Find<CameraPilot>();
        animator = transform.GetComponent<Animator>();
    }
    //Main Control **************************
    void Update() {
        // Checks run from the farthest threshold down. Example with activateOnNode 10: nodes 10 to
        // 12 act, 13 and 14 freeze, 15 or more destroy.
        if (camPilot.nodeIndex >= activateOnNode + 5) { //-> Destroy if too far behind
            Destroy(gameObject);
        } else if (camPilot.nodeIndex >= activateOnNode + 3) { //-> Freeze if approaching
            animator.SetFloat("speed", 0);
            animator.SetFloat("walkType", 0);
            // Zeroing walkSpeed also keeps the agro resume below from restarting the walk
            // animation.
            walkSpeed = 0;
        } else if (camPilot.nodeIndex >= activateOnNode) {
            // With agroTime above 0, an agro animation fires about every agroTime seconds.
            // startTime begins at 0, so the first one fires once Time.time passes agroTime.
            if (agroTime > 0 && Time.time - startTime > agroTime) {
                startTime = Time.time;
                agroStart = Time.time;
                agro = true;
                animator.SetFloat("speed", 0);
                animator.SetFloat("walkType", 0);
                animator.SetTrigger("agro");
            }
            // The enemy stands still for one second after agro. After that the walk parameters are
            // restored if it still has a speed.
            if (agro) {
                if (Time.time - agroStart > 1.0f) {
                    agro = false;
                    if(walkSpeed > 0) {
                        animator.SetFloat("speed", walkSpeed);
                        animator.SetFloat("walkType", walkSpeed * 0.5f);
                    }
                }
            } else if (walkSpeed > 0) {
                animator.SetFloat("speed", walkSpeed);
                animator.SetFloat("walkType", walkSpeed * 0.5f);
                // Snaps to the floor height before stepping so the enemy follows slopes. If
                // nothing on layer 8 is hit, the height stays unchanged.
                if (Physics.Linecast(transform.position + colGoal, transform.position - colGoal, out colHit, maskFloorCol)) {
                    transform.position = new Vector3(transform.position.x, colHit.point.y, transform.position.z);
                }
                // Moves along the enemy's own forward axis at walkSpeed units per second,
                // independent of frame rate.
                transform.position += transform.forward * walkSpeed * Time.deltaTime;
            }
        }
    }

    public void eventFootStep() {
    }
}
