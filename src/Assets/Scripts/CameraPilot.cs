/*
 * Flies the camera along the node array as an intro. Start places a pilot transform on the first
 * node and hides the markers, and StartFlight begins the run. Each Update then accelerates the
 * pilot, steers it toward the current node, copies its position to the camera, and blends the
 * camera's rotation from the previous node's rotation to the current node's rotation by progress.
 * Coming within triggerDistance of a node loads that node's settings and advances nodeIndex. After
 * the last node, Update waits waitForMenuDelay seconds and then calls SkipIntro until StopFlight
 * clears the wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPilot : MonoBehaviour
{
    /// <summary>
    /// Per-node settings: a marker transform supplying the position and rotation, plus multipliers
    /// for cruise speed and camera rotation speed.
    /// </summary>
    [System.Serializable]
    public struct structCamNode
    {
        public Transform nodeTransform;
        public float speed;
        public float camRotation;
    }
    public structCamNode[] node;

    public Transform menuNodeTransform;

    //current node to goal
    public int nodeIndex = 0;

    public float speedFactor;
    public float camRotationFactor;
    private float speedMax;
    private float triggerDistance;
    private float speed;
    public float accelerationSpeed;
    public float slowdownSpeed;
    private float rotationSpeed;
    private float steeringSpeed;
    private bool started = false;

    public float fovStart;
    public float fovEnd;

    private Vector3 goalPos;
    public Transform camTransform;
    public Transform pilotTransform;

    public GameObject meshLogo;
    public GameObject introScene;

    private Vector3 direction;
    private float distanceFull;
    private float distanceToNextNode;
    private float distanceToNextNodeNormalized;

    private bool waitForMenu;
    private float waitForMenuTime;
    public float waitForMenuDelay;

    // Start is called before the first frame update
    void Start()
    {
        //set speed
        speedMax = speedFactor * node[0].speed;
        // Settings come from the first node. Steering and trigger distance are both half of
        // speedMax, so speedFactor 2 and node speed 10 give speedMax 20, with steering and trigger
        // distance both 10.
        rotationSpeed = camRotationFactor * node[0].camRotation;
        steeringSpeed = speedMax / 2.0f;

        triggerDistance = speedMax / 2.0f;
        //place pilot transform on the first node
        pilotTransform.position = node[0].nodeTransform.position;
        // Requires at least two entries in node.
        direction = (node[1].nodeTransform.position - transform.position).normalized;
        pilotTransform.rotation = Quaternion.LookRotation(direction);
        // Index 0 is the start point, so the first goal is 1, which also keeps nodeIndex - 1 valid
        // in Update.
        nodeIndex = 1;
        speed = 0;

        //hide nodes
        foreach (structCamNode i in node)
        {
            // The markers are hidden from view, but their transforms are still read for positions
            // and rotations.
            i.nodeTransform.gameObject.SetActive(false);
        }
        meshLogo.SetActive(true);


    }

    void Update()
    {
        // In this state Update only waits, and it keeps calling SkipIntro each frame after the
        // delay.
        if (waitForMenu)
        {
            if (Time.time - waitForMenuTime > waitForMenuDelay)
            {
                InstanceFinder.Find<startManager>().SkipIntro();
            }
            return;
        }
        
        if (started)
        {
            //accelerata fino al massimo, frena fino al max
            if (speed < speedMax)
            {
                // Speed rises by accelerationSpeed per second below the cap and falls by
                // slowdownSpeed per second above it, so it hovers within one frame's step of
                // speedMax.
                speed += accelerationSpeed * Time.deltaTime;
            }
            if (speed > speedMax)
            {
                speed -= slowdownSpeed * Time.deltaTime;
            }




            //aggiorna il verso 
            direction = (node[nodeIndex].nodeTransform.position - pilotTransform.position).normalized;
            Quaternion pilotRotation = Quaternion.LookRotation(direction);
            // Slerp turns the pilot gradually, so the path curves toward the node instead of
            // snapping to it.
            pilotTransform.rotation = Quaternion.Slerp(pilotTransform.rotation, pilotRotation, Time.deltaTime * steeringSpeed);


            //avanza verso Z
            pilotTransform.Translate(Vector3.forward * speed * Time.deltaTime);

            //assegna la trasf cam a quella del pilota
            camTransform.position = pilotTransform.position;

            distanceFull = Vector3.Distance(node[nodeIndex - 1].nodeTransform.position, node[nodeIndex].nodeTransform.position);
            distanceToNextNode = Vector3.Distance(camTransform.position, node[nodeIndex].nodeTransform.position);
            // Progress is 1 minus the remaining distance over the segment length: a 10-unit
            // segment with 4 left gives 0.6. It is negative while the pilot is farther away than
            // the segment length.
            distanceToNextNodeNormalized = 1f - (distanceToNextNode / distanceFull);

            Quaternion camTargetRotation = Quaternion.Slerp(node[nodeIndex - 1].nodeTransform.rotation, node[nodeIndex].nodeTransform.rotation, distanceToNextNodeNormalized);
            camTransform.rotation = Quaternion.Slerp(camTransform.rotation, camTargetRotation, Time.deltaTime * rotationSpeed);

            // The node counts as reached here, and its settings take effect for the next segment.
            if (distanceToNextNode < triggerDistance)
            {
                speedMax = speedFactor * node[nodeIndex].speed;
                rotationSpeed = camRotationFactor * node[nodeIndex].camRotation;

                steeringSpeed = speedMax / 2.0f;
                triggerDistance = speedMax / 2.0f;

                nodeIndex++;

                //if le node sono finite
                if (nodeIndex == node.Length)
                {
                    // nodeIndex now equals node.Length, so StartFlight will not restart the
                    // flight.
                    started = false;
                    waitForMenu = true;
                    waitForMenuTime = Time.time;
                }
            }
        }
    }

    public void SetMenuCam()
    {
        camTransform.position = menuNodeTransform.position;
        camTransform.rotation = menuNodeTransform.rotation;
        camTransform.GetComponent<Camera>().fieldOfView = fovEnd;
    }
    //called on button click
    public void StartFlight()
    {
        // The camera jumps to the first node's pose, while the pilot keeps the position Start gave
        // it.
        if (nodeIndex < node.Length)
        {
            //start auto flight
            started = true;

            camTransform.position = node[0].nodeTransform.position;
            camTransform.rotation = node[0].nodeTransform.rotation;

            camTransform.GetComponent<Camera>().fieldOfView = fovStart;
        }


    }
    //called at end of flight
    public void StopFlight()
    {
        // With both flags cleared, Update does nothing, which also cancels any pending SkipIntro
        // call.
        started = false;
        waitForMenu = false;
        //set menu node
        SetMenuCam();

        introScene.SetActive(false);

    }
}
