using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Editor asset form of a skill. thisSkillClass holds the SkillClass counterpart. lvl, skillPoints
/// and rectButton exist only on that class.
/// </summary>
public class SkillEditor : ScriptableObject {

	public SkillClass thisSkillClass;

	//visuals
	public eSkillTreeType	skillTree;
	public Texture2D		icon;
	public Texture2D		iconButton;
	public eSkillType		skillType;
	public string			NameID;
	public bool				hasAnim;				//any kind of character animation used?
	public float			skillClip;				//the time when the effect happens, e.g. the arrow hits the target
	public float			attackClip;				//the time when the character is allowed to attack again
	public string			skillInfo1;				//tooltip info
	public string			skillInfo2;
	public string			skillInfo3;
	//spell specific values
	public eSkillEffect		effect;
	public eGrenadeType		GrenadeType;
	public eDamageType		TileEffectDamageType;
	public ePlayerSkillType	playerSkillType;
	[System.Serializable]
	public struct structParam {
		public bool				isInt;
		/// <summary>
		/// Only this param struct has a curve. SkillClass.structParam has no field for it.
		/// </summary>
		public AnimationCurve	curve;
		public bool				show;
		public string			strParamText;
		public string			strParamPrefix;
		public string			strParamSuffix;
		public float[]			value;
		public eSkillParamType	paramType;
		public eEnemyMod		enemyComponent;
		public eCompType		playerComponent;
		public eEnemyState		enemyState;
	}

	//using skills
	public bool				needShield;

	//locked?
	public bool				locked1Hand;
	public bool				locked2Hand;
	public bool				lockedSword;
	public bool				lockedBlunt;
	public bool				lockedAxe;
	public bool				lockedSpear;
	public bool				lockedBow;
	public bool				lockedXBow;

	//class data
	public List<structParam>param;			//player skill param
	public float			induction;		//mana
	public float			cooldown;
	public int				lvlMax;
	public int				tier;
	public int				row;
	/// <summary>
	/// These link other SkillEditor assets, not SkillClass objects.
	/// </summary>
	public SkillEditor		boosterSkill;
	public SkillEditor		parentSkill;
	public GameObject[]		particleFX;
	public AudioClip[]		soundClip;
	public eAttackMode		attackMode;     //one of eAttackMode: AUTORUN, PAGEUP, PAGEDOWN
}
