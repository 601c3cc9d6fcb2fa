/*
 * Runs a bar of five skill buttons. Start builds one SkillButton record per slot from the
 * inspector arrays, and assignSkill binds a skill to a slot. Each frame, Update advances the
 * slot's cooldown or induction timer, scrolls the fx material's texture offset to show progress,
 * and works out from the player's gear whether the slot can be used. A press goes InitSkillStart →
 * pushSkill, which plays the start animation and sound, clears ready, and then either starts
 * induction or calls SkillExecute at once; when an induction ends, Update calls SkillExecute.
 * SkillExecute applies the skill by effect kind, reading its numbers through
 * GetSkillParameterValue, and starts the cooldown. usedSkills keeps per-skill timer snapshots so
 * that a skill assigned again resumes its progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class Skillbutton_Control : MonoBehaviour {
	/// <summary>
	/// Holds exactly five slots, created in Start. Every loop and index in this class assumes five
	/// entries, so no other method may run before Start.
	/// </summary>
	private SkillButton[] skillButton;

	/// <summary>
	/// Saved timer state for each skill that has ever been assigned. assignSkill adds the slot's
	/// own SkillButton object, so that entry follows the live slot until UpdateUsedSkills replaces
	/// it with a separate copy.
	/// </summary>
	private List<SkillButton> usedSkills;

	[Header("used GameObjects")]
	public GameObject			gameCam;
	/// <summary>
	/// This array and the four below are indexed by slot number, and Start reads entries 0 to 4 of
	/// each one.
	/// </summary>
	public GameObject[]			fxObject;
	public GameObject[]			buttonGO;
	public GameObject[]			iconObject;
	public GameObject[]			overlayObject;
	public GameObject[]			disabledObject;
	[HideInInspector]
	public Player_Control 		playerControl;
	/// <summary>
	/// Public, but Start overwrites it with the instance found by InstanceFinder.
	/// </summary>
	public Spawn_Control		spawnControl;
	private GUI_Skilltree 		skillControl;
	private Dungeon_Control		dungeonControl;
	private Grenade_Control		grenadeControl;
	private TileEffect_Control	tileEffectControl;
	private Input_Control		inputControl;

	[Header("used Textures")]
	public Texture2D		noTime;
	public Texture2D		noMelee;
	public Texture2D		noRanged;
	public Texture2D		noShield;
    /// <summary>
    /// Played by the assault skill when there is no target.
    /// </summary>
    public AudioClip        sfxSkillFail;

	private Ray ray;
	private RaycastHit hit;

    /// <summary>
    /// Pairs an enemy state with the value resolved for the skill's current level. SkillExecute
    /// collects these and applies them to each enemy it hits.
    /// </summary>
    private struct StructForceState
    {
        public eEnemyState state;
        public float value;
    };

	/// <summary>
	/// Resolves the other controllers, then builds the five slot records. Each slot starts with its
	/// button, overlay and disabled marker hidden until assignSkill shows it.
	/// </summary>
	void Start () {
        usedSkills = new List<SkillButton>();

		skillControl 		= InstanceFinder.Find<GUI_Skilltree>();
		dungeonControl 		= InstanceFinder.Find<Dungeon_Control>();
		spawnControl		= InstanceFinder.Find<Spawn_Control>();
		grenadeControl 		= InstanceFinder.Find<Grenade_Control>();
		tileEffectControl 	= InstanceFinder.Find<TileEffect_Control>();
		inputControl		= InstanceFinder.Find<Input_Control>();

		skillButton = new SkillButton[5];
		for (int i=0; i<5; i++){
			skillButton[i] = new SkillButton();
			skillButton[i].iconObject     = iconObject[i];
			skillButton[i].fxObject       = fxObject[i];
			// Renderer.material gives each renderer its own material instance, so changing one
			// button's texture offset does not change the others.
			skillButton[i].fxMaterial 	  = skillButton[i].fxObject.GetComponent<Renderer>().material;
			skillButton[i].buttonGO	  	  = buttonGO[i];
			skillButton[i].overlayObject  = overlayObject[i];
			skillButton[i].overlayObject.SetActive(false);
			skillButton[i].disabledObject = disabledObject[i];
			skillButton[i].disabledObject.SetActive(false);

			skillButton[i].buttonGO.SetActive(false);
		}
	}

	// standby stop cooldown
	public void ResetCooldowns(int skillButtonIndex = -1) {
		for (int i = 0; i < 5; i++) {
			if( skillButtonIndex < 0 || skillButtonIndex == i ) {
				if (skillButton[i].active){
					if (skillButton[i].cooldownON) {
						skillButton[i].cooldownON = false;
						// Offset (0.5, 0.5) is the ready frame, the same one Update sets when a
						// cooldown ends on its own.
						skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, 0.5f);
						skillButton[i].ready = true;
						skillButton[i].cooldown = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each active slot runs one of two timers: cooldown, which takes priority, or induction. After
	/// that the slot's usability is checked again against the current gear.
	/// </summary>
	void Update () {
		if (playerControl == null) return;
				for (int i=0; i<5; i++){
					if (skillButton[i].active){
						if (skillButton[i].cooldownON){
							// The offset y climbs from 0 to 0.5 over the cooldown. For example,
							// with cooldownMax 4 and cooldown 2, y = 2/4/2 = 0.25. With
							// cooldownMax 0, the comparison fails at once and the slot becomes
							// ready on the first frame.
							if (skillButton[i].cooldown < skillButton[i].cooldownMax) {
								skillButton[i].cooldown				+= Time.deltaTime;
								skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0, skillButton[i].cooldown / skillButton[i].cooldownMax / 2);
							} else {
								skillButton[i].cooldownON = false;
								skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, 0.5f);
								skillButton[i].ready = true;
								skillButton[i].cooldown = 0;
							}
						} else if (skillButton[i].inductionON){
							if (skillButton[i].induction < skillButton[i].inductionMax) {
								skillButton[i].induction				+= Time.deltaTime;
								// Here x is 0.5 and y falls from 0.5 to 0. For example, with
								// inductionMax 2 and induction 0.5, y = (1 − 0.25)/2 = 0.375.
								skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, (1 - skillButton[i].induction / skillButton[i].inductionMax) / 2);
							} else {
								skillButton[i].inductionON = false;
								skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0, 0.5f);
								skillButton[i].induction = 0;
								// Induction has finished, so the skill fires now. SkillExecute
								// then turns the cooldown on, and this slot switches to cooldown
								// on the next frame.
								SkillExecute(i);
							}
						}

						// usable is worked out only while the slot is ready. It is set to true
						// first, and each failed gear check clears it.
						if (skillButton[i].ready){
							skillButton[i].usable = true;
							// The texture is set before the test so the right reason is already on
							// the disabled marker if the slot turns out to be blocked. A melee
							// skill is blocked with no melee weapon, or when any of its lock flags
							// matches the held weapon: locked1Hand matches a one-handed weapon and
							// locked2Hand a two-handed one.
							if (skillButton[i].skill.attackMode == eAttackMode.melee){
								skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noMelee;
								if (!playerControl.attEquip[(int)eAttackMode.melee].weapon || 
										(skillButton[i].skill.locked1Hand && !playerControl.attEquip[(int)eAttackMode.melee].twoHand) ||
										(skillButton[i].skill.locked2Hand && playerControl.attEquip[(int)eAttackMode.melee].twoHand) ||
										(skillButton[i].skill.lockedAxe && playerControl.attEquip[(int)eAttackMode.melee].weaponType == eWeaponType.axe) ||
										(skillButton[i].skill.lockedBlunt && playerControl.attEquip[(int)eAttackMode.melee].weaponType == eWeaponType.mace) ||
										(skillButton[i].skill.lockedSword && playerControl.attEquip[(int)eAttackMode.melee].weaponType == eWeaponType.sword) ||
										(skillButton[i].skill.lockedSpear && playerControl.attEquip[(int)eAttackMode.melee].weaponType == eWeaponType.spear)) {
									skillButton[i].usable = false;
								}
							} else if (skillButton[i].skill.attackMode == eAttackMode.ranged){
								skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noRanged;
											// A ranged skill is blocked with no ranged weapon, or
											// when its bow or crossbow lock matches the equipped
											// type.
											if (!playerControl.attEquip[(int)eAttackMode.ranged].weapon ||
												(skillButton[i].skill.lockedBow&&playerControl.attEquip[(int)eAttackMode.ranged].weaponType==eWeaponType.bow) ||
												(skillButton[i].skill.lockedXBow&&playerControl.attEquip[(int)eAttackMode.ranged].weaponType==eWeaponType.xbow)) {
													skillButton[i].usable = false;
												}
							}
									
							// This check runs after the weapon checks, so on a shield skill the
							// noShield texture replaces the weapon texture. The skill needs a
							// shield and no two-handed melee weapon.
							if (skillButton[i].skill.needShield){
								skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noShield;
								if (!playerControl.AI.hasShield || (playerControl.attEquip[(int)eAttackMode.melee].weapon && playerControl.attEquip[(int)eAttackMode.melee].twoHand)) {
									skillButton[i].usable = false;
								}
							}
						} else {
							// A slot that is not ready always shows the noTime texture, whatever
							// usable holds.
							skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noTime;	
						}
					
						// The disabled marker is hidden only when the slot is both ready and
						// usable.
						if (skillButton[i].ready && skillButton[i].usable){
							skillButton[i].disabledObject.SetActive(false);
						} else {
							skillButton[i].disabledObject.SetActive(true);
						}
									
					}
				}
	}
	
	/// <summary>
	/// Entry point for a press, and it checks both usable and ready. If the joystick column is
	/// pressed, the flag it sets lets the grenade branch of SkillExecute set backFromAttack for
	/// skills without animation.
	/// </summary>
	public void InitSkillStart(int skillID){
		if (skillButton[skillID].usable && skillButton[skillID].ready){
			if (inputControl.joystickColPressed) {
				inputControl.waitForBackFromAttack = true;
			}
			pushSkill(skillID);
		}
	}

	/// <summary>
	/// Dispatches on skill.effect. The Components, TileEffect and wildBlow paths keep the
	/// cooldownMax that assignSkill set, while the grenade path and queued attacks set it again
	/// here. Every path ends by turning the cooldown on, except an assault that fails and returns
	/// early.
	/// </summary>
	public void SkillExecute(int skillID){	
		SkillClass skill = skillButton[skillID].skill;

		if (skill.effect == eSkillEffect.Components) {
			Vector3 playerPos = playerControl.transform.position;

			if (skill.particleFX[1] != null) {
				// Particle index 1 is spawned at the player and destroyed after one second. Sound
				// index 1 is written into the player's skill sound slot before it is played.
				Destroy(Instantiate(skill.particleFX[1], playerPos, Quaternion.identity), 1);
			}
			if (skill.soundClip[1] != null) {
				playerControl.soundClip[(int)ePlayerSoundType.skill].clip[0] = skill.soundClip[1];
				playerControl.sfxPlay(ePlayerSoundType.skill);
			}

			// With no Range parameter, range falls back to the melee attack range. With no
			// TargetCount, count falls back to 1.
			float range = GetSkillParameterValue(skill, eSkillParamType.Range);
			int count = (int)GetSkillParameterValue(skill, eSkillParamType.TargetCount);

			// The list holds each enemy component only once. Duplicates would add nothing, because
			// GetSkillParameterValue returns the first matching entry anyway.
			List<eEnemyMod> enemyComponentList = new List<eEnemyMod>();
			for (int i=0;i<skill.param.Count;i++) {
				if (skill.param[i].paramType == eSkillParamType.EnemyComponent) {
					if (!enemyComponentList.Contains(skill.param[i].enemyComponent)) {
						enemyComponentList.Add (skill.param[i].enemyComponent);
					}
				}
			}
			List<StructForceState> forceStateList = new List<StructForceState>();
			for (int i=0;i<skill.param.Count;i++) {
				if (skill.param[i].paramType == eSkillParamType.forceEnemyState) {
					StructForceState forceState;
					forceState = new StructForceState();
					forceState.state = skill.param[i].enemyState;
					// Indexes the value table by lvl plus the tree's allSkillsAdd, and adds no
					// item bonus here.
					forceState.value = skill.param[i].value[skill.lvl + skillControl.allSkillsAdd[(int)skill.skillTree]];
					forceStateList.Add (forceState);
				}
			}
			int nb = 0;
			// Enemies are taken in list order, and only the first count of them inside range are
			// affected. For example, with count 2 and three enemies in range, the third is
			// skipped.
			foreach(Enemy_Control enemyControl in spawnControl.enemies[1]) {
				if (Vector3.Distance(enemyControl.transform.position, playerPos) <= range) {
					if (enemyComponentList.Count > 0) {
						foreach (eEnemyMod em in enemyComponentList) {
							// The component value is a percentage turned into a fraction, so 25
							// becomes 0.25. Every component uses the skill's single Duration.
							enemyControl.AddModOverTime(em, GetSkillParameterValue(skill, eSkillParamType.EnemyComponent, eCompType.statStrength, em) / 100, GetSkillParameterValue(skill, eSkillParamType.Duration), eAuraType.none);
						}
					}
					if (forceStateList.Count > 0) {
						foreach (StructForceState fs in forceStateList) {
							enemyControl.ForceState(fs.state, fs.value);
						}
					}
					nb++;
					if (nb >= count) break;
				}
			}

			// Player components are gathered the same way. UpdateStats is called once, after all
			// of them have been added.
			List<eCompType> playerComponentList = new List<eCompType>();
			for (int i=0;i<skill.param.Count;i++) {
				if (skill.param[i].paramType == eSkillParamType.PlayerComponent) {
					if (!playerComponentList.Contains(skill.param[i].playerComponent)) {
						playerComponentList.Add (skill.param[i].playerComponent);
					}
				}
			}
			if (playerComponentList.Count > 0) {
				foreach (eCompType pc in playerComponentList) {
					playerControl.AddComponentOverTime(pc, GetSkillParameterValue(skill, eSkillParamType.PlayerComponent, pc), GetSkillParameterValue(skill, eSkillParamType.Duration));
				}
				playerControl.UpdateStats();
			}

			if (skill.boosterSkill != null && skill.boosterSkill.lvl > 0) {
				if (skill.boosterSkill.NameID == "New Hope") {
					// This clears every running cooldown. The casting slot is not in cooldown at
					// this point, so it still starts its own cooldown at the end of this method.
					ResetCooldowns(-1);
				}
			}
		} else if (skill.effect == eSkillEffect.TileEffect) {
			// Scans the square of tiles around the player and keeps those strictly inside the
			// circle. Range is cut to an int, so 2.7 becomes 2. With range 2, that leaves the
			// centre, the four tiles at distance 1 and the four diagonals (1+1 = 2 < 4), nine
			// tiles in all; tiles at distance 2 fail because 4 < 4 is false. With range 0, no tile
			// qualifies.
			Vector2Int playerTile = Dungeon_Control.Pos2Tile(playerControl.transform.position);
			int range = (int)GetSkillParameterValue(skill, eSkillParamType.Range);
			int nb = 0;
			for (int x=(playerTile.x-range);x<=(playerTile.x+range);x++){
				for (int y=(playerTile.y-range);y<=(playerTile.y+range);y++){
					bool inRange = ((y-playerTile.y)*(y-playerTile.y)+(x-playerTile.x)*(x-playerTile.x) < range * range);
					bool applyTileEffect = false;
					if (inRange && dungeonControl.TileIsEmpty(new Vector2Int(x, y))) {
						nb++;
						applyTileEffect = false;
						// Each empty tile gets the effect, but the last argument is true for only
						// about half of them, picked at random.
						if (Random.value > 0.5f) {
							applyTileEffect = true;
						}
						tileEffectControl.AddTileEffect(new Vector2Int(x, y), skill.TileEffectDamageType, GetSkillParameterValue(skill, eSkillParamType.Damage), GetSkillParameterValue(skill, eSkillParamType.Duration), applyTileEffect);
					}
				}
			}
		} else if (skill.effect == eSkillEffect.Grenade) {
			// Aims six units ahead of the player unless the AI has a target enemy.
			// GetGrenadeTarget then turns that point into a tile.
			Vector3 aimPos = playerControl.transform.position + playerControl.transform.forward * 6f;
			if (playerControl.AI.targetEnemy != null) {
				aimPos = playerControl.AI.targetEnemy.transform.position;
			}
			Vector2Int target = playerControl.GetGrenadeTarget(aimPos);
			int range = (int)GetSkillParameterValue(skill, eSkillParamType.Range);
			Vector3 fromPos = playerControl.transform.position;
			Vector3 toPos = Dungeon_Control.Tile2Pos(target);
			Quaternion rot = playerControl.transform.rotation;
			float damage = GetSkillParameterValue(skill, eSkillParamType.Damage);
			// The Special1 parameter supplies the grenade's animation number.
			float animationNumber = GetSkillParameterValue(skill, eSkillParamType.Special1);
			float duration = GetSkillParameterValue(skill, eSkillParamType.Duration);
			// An active booster adds its own Range and Damage on top of the base values.
			if (skill.boosterSkill.lvl>0) {
				range += (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
				damage += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage);
			}
			grenadeControl.launchGrenade(fromPos, toPos, rot, skill.GrenadeType, damage, duration, range, false, animationNumber);

			skillButton[skillID].cooldownMax = skill.cooldown * skillControl.cooldownMulti;
			// For a skill without animation, this closes the attack state that InitSkillStart
			// opened for a joystick press.
			if (!skill.hasAnim && inputControl.waitForBackFromAttack) {
				inputControl.backFromAttack = true;
			}

		} else if (skill.effect == eSkillEffect.AttackEffect) {
			// wildBlow is handed straight to the player, so no UserAttack is queued and
			// cooldownMax is left unchanged.
			if (skill.playerSkillType == ePlayerSkillType.wildBlow) {
				playerControl.InitWildBlow(GetSkillParameterValue(skill, eSkillParamType.Damage), GetSkillParameterValue(skill, eSkillParamType.Duration));
			} else {
				UserAttack userAttack = new UserAttack();
				userAttack.activeSkill = skill.playerSkillType;
				userAttack.damageList = new List<DamageClass>();
				userAttack.attackMode = skill.attackMode;
				// Sound and particle index 0 are the attack start, index 1 the impact and index 2
				// the skill start. A booster with level above 0 overrides each of these that it
				// defines.
				userAttack.soundFXStartAttack = skill.soundClip[0];
				userAttack.soundFXImpactAttack = skill.soundClip[1];
				userAttack.soundFXStartSkill = skill.soundClip[2];
				userAttack.particleStartAttack = skill.particleFX[0];
				userAttack.particleImpactAttack = skill.particleFX[1];
				userAttack.particleStartSkill = skill.particleFX[2];
				if (skill.boosterSkill != null && skill.boosterSkill.lvl > 0) {
					if (skill.boosterSkill.soundClip[0] != null) {
						userAttack.soundFXStartAttack = skill.boosterSkill.soundClip[0];
					}
					if (skill.boosterSkill.soundClip[1] != null) {
						userAttack.soundFXImpactAttack = skill.boosterSkill.soundClip[1];
					}
					if (skill.boosterSkill.soundClip[2] != null) {
						userAttack.soundFXStartSkill = skill.boosterSkill.soundClip[2];
					}
					if (skill.boosterSkill.particleFX[0] != null) {
						userAttack.particleStartAttack = skill.boosterSkill.particleFX[0];
					}
					if (skill.boosterSkill.particleFX[1] != null) {
						userAttack.particleImpactAttack = skill.boosterSkill.particleFX[1];
					}
					if (skill.boosterSkill.particleFX[2] != null) {
						userAttack.particleStartSkill = skill.boosterSkill.particleFX[2];
					}
				}

				// Damage parameters are percentages. fireArrow, iceBolt, poisonArrow and
				// holocaustum turn physical damage into elemental damage (50 gives 0.5). impale,
				// bash and assault add the percentage on top of full damage (30 gives 1.3), while
				// multishot and sweep scale it (80 gives 0.8). Skill types not listed here keep
				// the base fields only.
				switch (skill.playerSkillType) {
					case (ePlayerSkillType.defaultRanged):
						userAttack.damageModifierPhysic = 1;
						userAttack.missileFX = eMissFX.physic;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						break;
					case (ePlayerSkillType.defaultMelee):
						userAttack.damageModifierPhysic = 1;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						break;
					case (ePlayerSkillType.fireArrow):
						userAttack.missileFX = eMissFX.fire;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.removePhysDamage = true;
						userAttack.damageFireFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						if (skill.boosterSkill.lvl>0) {
							userAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
							// A second-tier booster adds a fire tile effect that always triggers
							// at the target. Its spawn range is the range the first-tier booster
							// just set.
							if (skill.boosterSkill.boosterSkill.lvl>0) {
								userAttack.tileEffectAtTarget = new TileEffectClass();
								userAttack.tileEffectAtTarget.chance = 100;
								userAttack.tileEffectAtTarget.damage = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage);
								userAttack.tileEffectAtTarget.type = eDamageType.fire;
								userAttack.tileEffectAtTarget.spawnRange = userAttack.range;
							}
						}
						break;
					case (ePlayerSkillType.iceBolt):
						userAttack.missileFX = eMissFX.ice;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.removePhysDamage = true;
						userAttack.damageIceFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						userAttack.damageIceDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						if (skill.boosterSkill.lvl>0) {
							userAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
							// With a booster, the chill lasts 50% longer. A second-tier booster
							// adds its damage fraction to the ice conversion.
							userAttack.damageIceDuration *= 1.5f;
							if (skill.boosterSkill.boosterSkill.lvl>0) {
								userAttack.damageIceFromPhys += GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage) / 100;
							}
						}
						break;
					case (ePlayerSkillType.poisonArrow):
						userAttack.missileFX = eMissFX.poison;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.removePhysDamage = true;
						userAttack.damagePoisonFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						userAttack.damagePoisonDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						if (skill.boosterSkill.lvl>0) {
							userAttack.infectOther = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
						}
						break;
					case (ePlayerSkillType.multishot):
						userAttack.missileFX = eMissFX.physic;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1);
						userAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						if (skill.boosterSkill.lvl>0) {
							// With a booster, the arrow count is the base Special1 plus the
							// booster's Special1.
							userAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1) + (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
						}
						break;
					case (ePlayerSkillType.impale):
						userAttack.ignoreCtB = true;
						userAttack.ignoreDefenseRating = true;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100 + 1;
						if (skill.boosterSkill.lvl>0) {
							userAttack.damageBleedingFromPhys = 1f;
							userAttack.damageBleedingDuration = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Duration);
						}
						break;
					case (ePlayerSkillType.bash):
						userAttack.ignoreCtB = true;
						userAttack.ignoreDefenseRating = true;
						userAttack.posType = eAttackEffectPosType.onTargetPos;
						userAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100 + 1;
						userAttack.getDamage = GetSkillParameterValue(skill, eSkillParamType.Special1) / 100;
						break;
					case (ePlayerSkillType.holocaustum):
						userAttack.posType = eAttackEffectPosType.onPlayerPos;
						userAttack.removePhysDamage = true;
						userAttack.damageFireFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						// Area skills take their reach from the equipped weapon for the attack
						// mode, with a frustum of 0.4 centred on the player.
						userAttack.range = playerControl.attEquip[(int)userAttack.attackMode].range;
						userAttack.frustum = 0.4f;
						userAttack.particleImpactOnPlayer = true;
						break;
					case (ePlayerSkillType.sweep):
						userAttack.posType = eAttackEffectPosType.onPlayerPos;
						userAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
						userAttack.range = playerControl.attEquip[(int)userAttack.attackMode].range;
						userAttack.frustum = 0.4f;
						userAttack.particleImpactOnPlayer = true;
						if (skill.boosterSkill.lvl>0) {
							userAttack.damageBleedingFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100;
							userAttack.damageBleedingDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						}
						break;
					case (ePlayerSkillType.assault):
						// With no target, the attack is not queued. The fail sound plays and a
						// short cooldown equal to the attack speed starts, so the slot comes back
						// quickly.
						if (playerControl.AI.targetEnemy == null) {
							playerControl.soundClip[(int)ePlayerSoundType.skill].clip[0] = sfxSkillFail;
							playerControl.sfxPlay(ePlayerSoundType.skill);
							skillButton[skillID].cooldownMax = playerControl.attack[(int)userAttack.attackMode].speed * 1;
							skillButton[skillID].cooldownON = true;
							return;
						}
						userAttack.primeAttack = true;
						userAttack.updatePlayerStats = true;
						userAttack.enableMoveFX = true;
						userAttack.ignoreCtB = true;
						userAttack.ignoreDefenseRating = true;
						userAttack.stunChance = 100f;
						userAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100 + 1;
						if (skill.boosterSkill.lvl>0) {
							// With a booster, the stun is replaced by a certain knockback, and the
							// range comes from the booster's Range.
							userAttack.stunChance = 0f;
							userAttack.knockBackChance = 100f;
							userAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
						}
						break;
				}
				// A skill with zero cooldown uses its attack mode's speed as the cooldown, without
				// cooldownMulti.
				if (skill.cooldown == 0) {
					skillButton[skillID].cooldownMax = playerControl.attack[(int)userAttack.attackMode].speed;
				} else {
					skillButton[skillID].cooldownMax = skill.cooldown * skillControl.cooldownMulti;
				}
				userAttack.attackClip = skill.attackClip;
				// Records which slot issued the attack.
				userAttack.skillButtonIndex = skillID;
				playerControl.AddUserAttack(userAttack);
			}
		}
		// The timer counts up from cooldown, which the reset paths leave at 0.
		skillButton[skillID].cooldownON = true;
	}

	/// <summary>
	/// Looks up the value for the skill's effective level: lvl plus item bonus plus the tree-wide
	/// add. For example, lvl 2, bonus 1 and add 0 read value[3], so the table must be at least that
	/// long. For AttackEffect and TileEffect skills, and for the generic parameter types, the first
	/// entry of the requested type wins, so component ids are not compared there. Otherwise a
	/// component entry must also match the given component id.
	/// </summary>
	public float GetSkillParameterValue(SkillClass skill, eSkillParamType param, eCompType playerComponent = eCompType.attackMelee, eEnemyMod enemyComponent = eEnemyMod.agroRange) {
		int itemBonus = skillControl.GetItemSkillBonus(skill);
		for (int i = 0; i < skill.param.Count; i++) {
			if ((skill.effect == eSkillEffect.AttackEffect) ||
				(skill.effect == eSkillEffect.TileEffect) ||
				(skill.param[i].paramType == eSkillParamType.Duration) ||
				(skill.param[i].paramType == eSkillParamType.Damage) ||
				(skill.param[i].paramType == eSkillParamType.Range) ||
				(skill.param[i].paramType == eSkillParamType.Special1) ||
				(skill.param[i].paramType == eSkillParamType.Special2) ||
				(skill.param[i].paramType == eSkillParamType.Special3) ||
				(skill.param[i].paramType == eSkillParamType.TargetCount))
			{
				if (skill.param[i].paramType == param) {
					return skill.param[i].value[skill.lvl + itemBonus + skillControl.allSkillsAdd[(int)skill.skillTree]];
				}
			} else {
				switch (skill.param[i].paramType) {
					case eSkillParamType.EnemyComponent:
						if (param == eSkillParamType.EnemyComponent) {
							if (skill.param[i].enemyComponent == enemyComponent) {
								return skill.param[i].value[skill.lvl + itemBonus + skillControl.allSkillsAdd[(int)skill.skillTree]];
							}
						}
						break;
					case eSkillParamType.PlayerComponent:
						if (param == eSkillParamType.PlayerComponent) {
							if (skill.param[i].playerComponent == playerComponent) {
								return skill.param[i].value[skill.lvl + itemBonus + skillControl.allSkillsAdd[(int)skill.skillTree]];
							}
						}
						break;
				}
			}
		}
		// Fallbacks when no entry matches: Range gives the melee attack range, TargetCount gives
		// 1, and every other type gives 0.
		switch (param) {
			case (eSkillParamType.PlayerComponent):
			case (eSkillParamType.EnemyComponent):
			case (eSkillParamType.Duration):
			case (eSkillParamType.Damage):
			case (eSkillParamType.Special1):
			case (eSkillParamType.Special2):
			case (eSkillParamType.Special3):
				return 0f;
			case (eSkillParamType.Range):
				return playerControl.attack[(int)eAttackMode.melee].range;
			case (eSkillParamType.TargetCount):
				return 1f;
		}
		return 0f;
	}

	/// <summary>
	/// Checks only ready, not usable; InitSkillStart checks both. An auto attack mode is resolved
	/// to the AI's current mode, and the animation faces the target, or zero when there is none.
	/// </summary>
	public void pushSkill(int skillID){
		if (skillButton[skillID].ready){
			if (skillButton[skillID].skill.hasAnim) {
				SkillClass skill = skillButton[skillID].skill;
				eAttackMode attackMode = skill.attackMode;
				if (attackMode == eAttackMode.auto) {
					attackMode = playerControl.AI.attackMode;
				}
				Vector3 dirTarget = Vector3.zero;
				if (playerControl.AI.targetEnemy != null) {
					dirTarget = playerControl.AI.targetEnemy.transform.position;
				}
				playerControl.InitSkill(skill.skillClip, 1, attackMode, dirTarget);
			}

			// Sound index 0 is played here for every skill except attack skills, which pass it
			// through their UserAttack instead.
			if (skillButton[skillID].skill.soundClip[0] != null && skillButton[skillID].skill.effect != eSkillEffect.AttackEffect) {
				playerControl.soundClip[(int)ePlayerSoundType.skill].clip[0] = skillButton[skillID].skill.soundClip[0];
				playerControl.sfxPlay(ePlayerSoundType.skill);
			}

			// ready is cleared before the skill fires, so a second press cannot fire it again. The
			// skill waits for induction when it has one, and runs immediately otherwise.
			skillButton[skillID].ready = false;
			if (skillButton[skillID].inductionMax > 0) {
				skillButton[skillID].inductionON = true;
			} else {
				SkillExecute(skillID);
			}
		}
	}

	// update skillButtons functions
	public void assignSkill(SkillClass skill, int skillID){
		for (int i=0; i<usedSkills.Count; i++){
			if (usedSkills[i].skill == skill){
				skillButton[skillID].skill = skill;
				skillButton[skillID].buttonGO.SetActive(true);
				skillButton[skillID].cooldownMax	= usedSkills[i].cooldownMax * skillControl.cooldownMulti;;
				skillButton[skillID].cooldown		= usedSkills[i].cooldown;
				skillButton[skillID].cooldownON		= usedSkills[i].cooldownON;
				skillButton[skillID].inductionMax	= usedSkills[i].inductionMax;
				skillButton[skillID].induction		= usedSkills[i].induction;
				skillButton[skillID].inductionON	= usedSkills[i].inductionON;
				skillButton[skillID].active			= true;
				skillButton[skillID].ready			= usedSkills[i].ready;
				skillButton[skillID].icon			= skill.iconButton;
				skillButton[skillID].iconObject.GetComponent<Renderer>().material.mainTexture	= skillButton[skillID].icon;
				skillButton[skillID].fxMaterial.mainTextureOffset = usedSkills[i].uvOffset;
				return;
			}
		}
		
		// A skill assigned for the first time starts a full cooldown from zero, so it cannot be
		// used straight away.
		skillButton[skillID].skill = skill;
		skillButton[skillID].buttonGO.SetActive(true);
		skillButton[skillID].cooldownMax	= skill.cooldown * skillControl.cooldownMulti;
		skillButton[skillID].cooldown		= 0;
		skillButton[skillID].cooldownON		= true;
		skillButton[skillID].inductionMax	= skill.induction;
		skillButton[skillID].induction		= 0;
		skillButton[skillID].inductionON	= false;
		skillButton[skillID].active			= true;
		skillButton[skillID].ready			= false;
		skillButton[skillID].icon			= skill.iconButton;
		skillButton[skillID].iconObject.GetComponent<Renderer>().material.mainTexture	= skillButton[skillID].icon;
		skillButton[skillID].fxMaterial.mainTextureOffset = new Vector2(0f, 0.5f);
		skillButton[skillID].uvOffset = new Vector2(0f, 0.5f);

		usedSkills.Add(skillButton[skillID]);
	}
		
	/// <summary>
	/// For each active slot, the matching snapshot is replaced with a new SkillButton, so it stops
	/// following the live slot object. Inactive slots are skipped and keep their older snapshot.
	/// Because assignSkill restores from these snapshots, this has to run before a slot is
	/// reassigned if its progress should carry over.
	/// </summary>
	public void UpdateUsedSkills(){
		for( int j=0; j<5; j++ )
		{
			if (skillButton[j].active){
				for( int i=0; i<usedSkills.Count; i++ ){
					if (usedSkills[i].skill == skillButton[j].skill ){
						usedSkills[i] = new SkillButton();
						usedSkills[i].skill					= skillButton[j].skill;
						usedSkills[i].cooldownMax			= skillButton[j].cooldownMax * skillControl.cooldownMulti;
						usedSkills[i].cooldown				= skillButton[j].cooldown;
						usedSkills[i].cooldownON			= skillButton[j].cooldownON;
						usedSkills[i].inductionMax			= skillButton[j].inductionMax;
						usedSkills[i].induction				= skillButton[j].induction;
						usedSkills[i].inductionON			= skillButton[j].inductionON;
						usedSkills[i].ready					= skillButton[j].ready;
						usedSkills[i].uvOffset				= skillButton[j].fxMaterial.mainTextureOffset;
						break;
					}
				}
			}
		}
	}
			
	/// <summary>
	/// Hides the button and marks the slot inactive. Update then skips it, so its timers freeze;
	/// the skill and timer fields stay in place until assignSkill overwrites them.
	/// </summary>
	public void disableSkill(int skillID){
		skillButton[skillID].buttonGO.SetActive(false);
		skillButton[skillID].active						= false;
	}
}
