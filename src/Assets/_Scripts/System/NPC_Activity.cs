/*
 * NPC.Initialize reads time and anim from this component on each path node.
 */
using UnityEngine;

public class NPC_Activity : MonoBehaviour
{
    public float time;
    public int animIndex;
    public string anim;
}
