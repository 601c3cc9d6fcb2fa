/*
 * Serializable damage-over-time record: type, damage, duration, start time and infection value.
 */
using System;
using UnityEngine;

[Serializable]
public class DoTClass {
    public eDamageType type;
    public float damage;
    public float duration;
    public float startTime;
	public float infectOther;

}
