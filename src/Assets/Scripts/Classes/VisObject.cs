/*
 * Serializable record pairing a prefab with a name, position and rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class VisObject {
	public string		name;
	public GameObject	prefab;
	public Vector3		position;
	public Quaternion	rotation;
}
