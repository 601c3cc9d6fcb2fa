using UnityEngine;

[System.Serializable]
public class TierupClass {
	public eTierupType	type;		//typ des zu erreichenden Ziels
	public float		count;		//Anzahl der bisher getöteten Monster wurde von enemy_control gesetzt
	public float		countSpeed;	//count of speedrun steps
	public float		value;		//welche Art (pro Welt geregelt) wird gemessen, werte von enemy_control
	public float		maxValue;	//maximaler Wert um allle Bedingungen zu erreichen
	public bool			hasGoal;	//true, wenn Richtwert gesetzt ist
	/// <summary>
	/// For example, 30 killed against a goal of 60 gives 0.5.
	/// </summary>
	public float		rating;		//getötete / Ziel, siehe Tierup_UI.cs
}
