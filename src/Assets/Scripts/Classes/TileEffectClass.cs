using UnityEngine;

[System.Serializable]
public class TileEffectClass {
	public Vector2Int 		tile;		//tile x,y
	public eDamageType		type;		//see eDamageType
	public float			spawnRange;	//range around the player / enemy
	/// <summary>
	/// The roll happens per update, so the spawn rate depends on how often updates run.
	/// </summary>
	public float			chance;		//chance of spawning, chance/update
	/// <summary>
	/// Per second, so 10 dps over 0.5 s deals 5.
	/// </summary>
	public float			damage;		//dps
	public float			duration;	//sec after spawning
	public float			startTime;	//internal sec counter
	public GameObject		particleAndSoundFX;	//sound and particle fx
	public bool				fromEnemy;	//if true is damage from an enemy effect
	public bool				updated;	//update only once, see TileEffect.cs
}
