using UnityEngine;

public class BlockRotation : MonoBehaviour
{
    private Quaternion qRot;
    // Start is called before the first frame update
    void Start()
    {
        qRot = new Quaternion(0.0f, -0.5f, 0.0f, -0.9f);
        
    }

    // Update is called once per frame
    void Update()
    {
        // Reapplied every frame, overriding any other change to this rotation.
        transform.rotation = qRot;

    }
}
