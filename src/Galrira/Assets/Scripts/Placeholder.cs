using UnityEngine;

// Marks a spot in a sector where an object gets placed
public class Placeholder : MonoBehaviour
{
    /// <summary>
    /// Holds data only. Other code reads these values as set in the Inspector.
    /// </summary>
    public ePlaceholderType type;
    public int triggerID;
    public GameObject prefab;
    public GameObject basePrefab;
}
