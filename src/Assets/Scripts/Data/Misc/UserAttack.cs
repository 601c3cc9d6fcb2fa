/*
 * Describes one attack or skill as plain serializable data with no methods. It covers damage
 * entries and elemental timings, range and cone, arrow count, particle and sound prefabs, chances,
 * flags and an optional tile effect at the target. Every field is public, so other code can read
 * or change any of it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UserAttack {
	public int skillButtonIndex;
	public eAttackMode attackMode;										//normal: melee, ranged; skill: skill name
	public eAttackEffectPosType posType;								//center-self, point-selfToTarget, point-aside, follow-center, follow-point
	/// <summary>
	/// This field has no initializer, so it stays null when the object is created with new outside
	/// Unity's serializer.
	/// </summary>
	public List<DamageClass> damageList;
	/// <summary>
	/// These initial values apply to newly created instances; Unity replaces them with saved values
	/// when a serialized asset or scene loads.
	/// </summary>
	public float damageModifierPhysic = 1;
	public float damageIceDuration = 3;
	public float damagePoisonDuration = 6;
	public float damageBleedingFromPhys = 1;
	public float damageBleedingDuration = 10;
	public ModClass modifier;
	public float range;
	public float frustum;
	public int multiShotArrowCount;
	public GameObject particleStartAttack;
	public GameObject particleImpactAttack;
	public GameObject particleStartSkill;
	public AudioClip soundFXStartAttack;
	public AudioClip soundFXImpactAttack;
	public AudioClip soundFXStartSkill;
	public float getDamage;												//percent of the attack's damage infected to source
	public float stunChance;
	public float knockBackChance;
	public eMissFX missileFX;
	public bool updatePlayerStats;
	public float attackClip;
	public bool ignoreDefenseRating;
	public bool ignoreCtB;
	public bool removePhysDamage;
	public float damageFireFromPhys;
	public float damageIceFromPhys;
	public float damagePoisonFromPhys;
	public float infectOther;
	public bool enableMoveFX;
	public bool particleImpactOnPlayer;
	public bool primeAttack;
	public TileEffectClass tileEffectAtTarget;							//to create a tile effect at the target position
	public ePlayerSkillType activeSkill;
}
