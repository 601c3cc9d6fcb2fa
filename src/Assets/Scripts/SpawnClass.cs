/*
 * A component that only tags its game object with a spawn type.
 */
using UnityEngine;

public class SpawnClass : MonoBehaviour {
    public eSpawnType type;
}
