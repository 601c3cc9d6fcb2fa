/*
 * Controls the player hero. Update runs a per-frame state machine over AI.state. It moves the hero
 * tile by tile along a path, picks enemy targets, and times melee, ranged and skill attacks as
 * fractions of each attack's duration. It also walks the hero to triggers, NPCs and portals.
 * Incoming damage goes through GetHitByEnemy and GetDamage into damage-over-time entries, which
 * GetDamageOverTime drains into ApplyDamage2Life. AddItem and RemoveItem change equipment values
 * and the component array, and UpdateStats then recomputes every derived stat from them.
 * Initialize must run before anything else: it finds the other controllers and builds the arrays,
 * lists and path that most methods then use without null checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class Player_Control : MonoBehaviour
{

    /// <summary>
    /// Lookup tables copied from init in Initialize. AdjustAutoTargeting indexes them by an
    /// eTargetingWeight value to set weightDirection and weightDistance.
    /// </summary>
    private float[] targetWeightDirection;
    private float[] targetWeightDistance;

    #region settings
    [Header("TargetWeight")]
    public float weightDistance;
    public float weightDirection;
    [Header("Basic Stats")]
    public int lvl;
    /// <summary>
    /// Cumulative experience, not per-level progress. UpdateXPBar subtracts the current level's
    /// floor to get the bar fill.
    /// </summary>
    public float exp = 0;

    /// <summary>
    /// Effective strength, dexterity and vitality. UpdateStats recomputes them as init base plus
    /// spent stat points plus item components, and item requirement checks compare against them.
    /// </summary>
    public int str = 0;
    public int dex = 0;
    public int vit = 0;
    [Header("Life")]
    public float life;
    public float lifeMax;
    /// <summary>
    /// Life per second, applied in chunks of lifeReg * lifeRegInterval each regeneration tick.
    /// UpdateStats caps it at init.lifeRegMax, and it can be negative.
    /// </summary>
    float lifeReg;
    float lifeRegInterval;
    /// <summary>
    /// Time of the last regeneration tick, compared against lifeRegInterval in LifeRegeneration.
    /// </summary>
    float lifeRegIntervalLastTime;
    [Header("Misc")]
    float findGoldProc = 0f;
    float findMagicProc = 0f;
    /// <summary>
    /// Base settings asset. Initialize and UpdateStats read nearly every base value, cap and table
    /// from it, so it must be assigned before Initialize runs.
    /// </summary>
    public BasePlayerStats init;
    #endregion

    #region dot settings

    /// <summary>
    /// Seconds between damage-over-time ticks, copied from init in UpdateStats. lastDotTime is the
    /// time of the previous tick.
    /// </summary>
    float dotInterval;
    float lastDotTime;

    #endregion

    [Header("Health Potion")]
    public Potion potion = new Potion();

    [Header("Player Stats")]
    public Stats statPoints = new Stats();

    [Header("Player Skills")]
    public int skillPointsAvaliable = 0;
    public int skillPointsUsed = 0;

    [Header("Player Components")]
    public ComponentClass[] component;

    // Remote Scripts
    [Header("Remote Scripts")]
    private RemoteScript remote = new RemoteScript();
    
    [Header("Behaviour")]
    public AIComponent AI = new AIComponent();
    /// <summary>
    /// A move or interaction that arrived while a non-auto attack or a skill ran. It is replayed
    /// through userGotoTarget when that attack ends, guarded by AI.hasQueuedTarget.
    /// </summary>
    strQueuedTarget queuedTarget = new strQueuedTarget();

    [Header("Offensive Stats")]
    public AttackComponent[] attack;
    public AttackComponent[] attEquip;

    [Header("Attack Effect")]
    List<UserAttack> userAttackList;

    [Header("Damage over Time")]
    public List<DoTClass> DoT;

    [Header("Mod over Time")]
    public List<structComponentOverTime> CoT;

    [Header("Defensive Stats")]
    public DefenseComponent defense;
    DefenseComponent defEquip;

    [Header("Resistances")]
    public int resistFire;
    public int resistIce;
    public int poisonCure;

    [Header("Audio")]
    SoundPlayer[] soundPlayer;
    public SoundClip[] soundClip;

    [Header("Grid Movement")]
    public Movement movement;

    [Header("Animator Control")]
    public Animator animator;
    /// <summary>
    /// UI materials and objects found by name in Initialize. The bars are driven by shader offsets
    /// in the update methods for life, XP and potion bars.
    /// </summary>
    Material xpBarMaterial;
    Material flaskFxMaterial;
    GameObject goFlaskFx;
    GameObject goFlaskBg;
    Renderer deathScreen;
    Material lifeMat;

    [Header("used FX")]
    public ParticleSystem[] bodyHitFX;
    public GameObject meshWildBlow;
    public GameObject moveFX;

    [Header("Item Pivots")]
    public GameObject[] handWeapon;     // 0: oneHand, 1: twoHand, 2: spear, 3: bow
    public GameObject[] holsterWeapon;  // 0: oneHand, 1: twoHand, 2: spear, 3: bow
    public GameObject handShield;
    public GameObject holsterShield;

    public GameObject faceCam;

    public GameObject helmet;

    [Header("Armor Slots")]
    // (0) chest, (1) arms, (2) legs
    public GameObject[] armorSlot;
    /// <summary>
    /// Set by each damage roll, both the wild blow tick and HitEnemy. It is passed to
    /// AttackFromPlayer and picks the crit or impact sound.
    /// </summary>
    bool critHappened = false;

    /// <summary>
    /// Life bar tint applied every frame by UpdateLifeBar: red normally, green while poison ticks,
    /// blue while a negative walk-speed buff runs.
    /// </summary>
    public Color lifebarColor;

    /// <summary>
    /// Price factor between 0.5 and 1 from UpdateStats. cooldownIdentify is also recomputed there
    /// from init, components and the third skill tier.
    /// </summary>
    public float barter = 0f;
    public float cooldownIdentify=0f;

    #region structs

    [System.Serializable]
    public struct AIComponent {
		public ePlayerState state;

		public eAttackMode attackMode;
		public Enemy_Control targetEnemy;
		public Vector3 targetEnemyLastPos;
		public Enemy_Control nextTargetEnemy;
		public bool haveNextTargetEnemy;
		public bool attackStarted;
		public bool waitForSound;
		public bool attackEnding;
		public bool autoFight;
		public bool autoFightModeOn;
		/// <summary>
		/// Read in GetAttackMode: 0 means a ranged weapon is always used; larger values push the
		/// melee switch-over distance outward.
		/// </summary>
		public float autofightStyle;
		public float attackRange;
		public float meleeRange;
		public float agroRange;
		public bool sleep;

		public bool dead;
		public bool spawnAfterDeath;
		public TriggerClass targetTrigger;
		public NPC targetNPC;
		public Vector2Int portalPos;
		public float splinterCount;
		public float splinterDamage;
		public float splinterRange;
		public float pierceChance;
		public bool hasShield;
		public bool hasQueuedTarget;
        public float skillDuration;
		public float skillStartTime;
		public Vector3 skillLookAtPos;
		public bool wildBlow;
		/// <summary>
		/// Time of the last wild blow damage tick, compared against init.wildBlowDamageInterval.
		/// </summary>
		public float wildBloWLastAttack;
		public float wildBlowDamage;
		public float wildBlowDuration;
		public float wildBlowStart;
		public bool skillCalledWithoutTarget;
        public bool currentAttackIsAutoAttack;
        public int currentAttackButtonID;
        public bool autoHealActive;
        /// <summary>
        /// Fraction of lifeMax, not a percent: a full potion is drunk once life falls below lifeMax
        /// * autoHealPercent.
        /// </summary>
        public float autoHealPercent;
        public bool autoOpenChests;
        public bool autoOpenShrines;
    }

    [System.Serializable]
    public struct AttackComponent {
    	public eAttackMode mode;
	    public float damMin;
    	public float damMax;
    	public float strDamBonus;
    	public float dexDamBonus;
    	public float rating;
    	public float range;
    	public float speed;
    	public float startTime;
    	public float lifeDrain;
    	public float knockBack;
    	public float stunChance;
    	public float damFire;
    	public float damIce;
    	public float damPoison;
    	public float chanceBleeding;
    	public bool twoHand;
    	public eWeaponType weaponType;
    	public bool weapon;
    	public float chanceToCrit;
    	public float critDamageMod;
    	public float splinterChance;
    	public AudioClip[] sfxWeapon;
    	public AudioClip[] sfxImpact;
    	public AudioClip[] sfxBlock;
    }

    [System.Serializable]
    public struct DefenseComponent {
    	public float rating;
    	public float blockChance;
    	public float blockDelay;
    	public float blockLastTime;
    	public float hitRecoveryDuration;
    	public float hitRecoveryDelay;
    	public float hitRecoveryLastTime;
    	public float hitRecoveryStartTime;

    	public float damReflectTotal;
    	public float damReflectMelee;
    	public float damReflectRanged;

    	public float damDecTotal;
    	public float damDecMelee;
    	public float damDecRanged;

    	public float attackRateDecTotal;
    	public float attackRateDecMelee;
    	public float attackRateDecRanged;

    	public float targetDefenseDecTotal;
    	public float targetDefenseDecMelee;
    	public float targetDefenseDecRanged;
    }

    [System.Serializable]
    public struct Movement {
        public List<Vector2Int> path;
        public Vector2 step;
        public Vector2Int tile;
        public int AStarDepth;
        public int sectorNow;
        public int sectorLast;
        public Vector2Int minimapTileLast;
        public float speed;
        public Vector2Int oldAttackerTile;
        public TriggerClass lastStepOnTrigger;
    }

    [System.Serializable]
    public struct Potion {
    	public bool equiped;
	    public float life;
	    public float lifeMax;
	    public float lifeReg;
	    public float pullSize;
    	public float autoRefill;
    }

    /// <summary>
    /// Scene controller references, filled once in Initialize.
    /// </summary>
    private struct RemoteScript {
    	public playerStats stats;
    	public Game_Control gameControl;
    	
    	public missileControl missControl;
    	public Dungeon_Control dungeonControl;
    	public Spawn_Control spawnControl;
        public Trigger_Manager triggerControl;
        public Quest_Manager questControl;
    	public item_control itemControl;
    	public GUI_Skilltree skillTreeControl;
    	public GUI_Inventory inventoryControl;
    	public GUI_merchant merchantControl;
    	public floorLoot lootControl;
    	public GUI_target targetControl;
    	public Input_Control inputControl;
    	public MinimapControl minimapControl;
    	public Skillbutton_Control skillButtonControl;
    	public GUI_shop shopControl;
    }

    [System.Serializable]
    public struct SoundClip {
    	public ePlayerSoundType soundType;
    	public ePlayerSpeakerType speakerType;
    	public AudioClip[] clip;
    }

    private struct SoundPlayer {
    	public ePlayerSpeakerType speakerType;
    	public AudioSource speaker;
    }

    [System.Serializable]
    public struct Stats {
    	public int avaliable;
    	public int str;
    	public int dex;
    	public int vit;
    }

    /// <summary>
    /// type decides which other field is used: pos for position and portal, trigger for trigger,
    /// npc for NPC.
    /// </summary>
    public struct strQueuedTarget {
    	public eQueuedTargetType type;
    	public Vector2Int pos;
    	public TriggerClass trigger;
    	public NPC npc;
    }

    #region component over time struct
    [System.Serializable]
    public struct structComponentOverTime
    {
        public eCompType type;
        public float value;
        public float startTime;
        public float duration;
    }
    #endregion

    #endregion

    #region update

    /// <summary>
    /// Runs each frame unless the hero sleeps or is dead. It first ticks regeneration, the life
    /// bar, damage over time and timed components, then the wild blow, then the branch for the
    /// current AI.state.
    /// </summary>
    void Update()
    {
        if (AI.sleep || AI.dead)
        {
            return;
        }

        LifeRegeneration();
		UpdateLifeBar();
		GetDamageOverTime();
		ComponentOverTime();

		#region wildBlow
		// While a wild blow is active, hits every nearby enemy once per
		// init.wildBlowDamageInterval. Ticks are skipped, and the interval timer is not reset,
		// while an attack or skill state runs.
		if (AI.wildBlow && Time.time - AI.wildBloWLastAttack > init.wildBlowDamageInterval) {
			if (AI.state != ePlayerState.skill && AI.state != ePlayerState.meleeAttack && AI.state != ePlayerState.rangedAttack) {
				AI.wildBloWLastAttack = Time.time;
				List<Enemy_Control> listEnemy = new List<Enemy_Control>();
				foreach (Enemy_Control ai in remote.spawnControl.enemies[(int) eFaction.bad]) {
					// Only living bad-faction enemies within melee range that are not already
					// being knocked back count.
					if (ai != null && ai.AI.isAlive && ai.distanceToPlayer <= AI.meleeRange && ai.AI.state != eEnemyState.knockBack) {
						listEnemy.Add(ai);
					}
				}
				if (listEnemy.Count > 0) {

					float knockBack = attack[(int) eAttackMode.melee].knockBack;
					float stunChance = attack[(int) eAttackMode.melee].stunChance;
					List<DamageClass> damage = new List<DamageClass>();
					float attDam = 0f;
					// One roll is shared by all enemies hit in this tick, scaled by the wild blow
					// percent. Example: a roll of 15 with wildBlowDamage 60 gives 9; a crit with
					// critDamageMod 50 raises it to 13.5.
					float dam = Random.Range(attack[(int) eAttackMode.melee].damMin, attack[(int) eAttackMode.melee].damMax);
					dam *= AI.wildBlowDamage / 100f;

					// Weapon durability is charged once per tick, not once per enemy.
					remote.inventoryControl.UpdateDurability(eAttackMode.melee);
					
					critHappened = false;
					if (Random.value < attack[(int) eAttackMode.melee].chanceToCrit / 100f) {
						critHappened = true;
						dam *= (attack[(int) eAttackMode.melee].critDamageMod + 100f) / 100f;
					}


					damage.Add(new DamageClass(eDamageType.physic, dam, 0, 0));

					attDam = attack[(int) eAttackMode.melee].damFire;
					if (attDam > 0f) {
						damage.Add(new DamageClass(eDamageType.fire, attDam, 0, 0));
					}

					attDam = attack[(int) eAttackMode.melee].damPoison;
					if (attDam > 0f) {
						damage.Add(new DamageClass(eDamageType.poison, attDam, 0, 0));
					}

					// Bleeding is a chance on the melee weapon and derives from the scaled
					// physical damage. Example: 13.5 with bleedingStrength 40 gives 5.4 over
					// init.bleedingDuration.
					attDam = 0f;
					if (Random.value < attack[(int) eAttackMode.melee].chanceBleeding / 100f) {
						attDam = dam * init.bleedingStrength / 100f;
					}

					if (attDam > 0f) {
						damage.Add(new DamageClass(eDamageType.bleeding, attDam, init.bleedingDuration, 0f));
					}

					float dealtDam = 0f;
					// The first enemy hit plays the crit or impact sound, and the second plays a
					// multi-hit sound chosen by melee weapon type. Later enemies add no sound, and
					// enemies that took no damage play nothing.
					for (int i = 0; i < listEnemy.Count; i++) {
						dealtDam = listEnemy[i].AttackFromPlayer(this, damage, stunChance, knockBack, critHappened);
						if (dealtDam > 0f) {
							if (i == 0) {
								if (critHappened) {
									sfxPlay(ePlayerSoundType.crit);
								} else {
									sfxPlay(ePlayerSoundType.impact);
								}
							} else if (i == 1) {
								switch (attEquip[(int) eAttackMode.melee].weaponType) {
								case eWeaponType.polearm:
								case eWeaponType.sword:
								case eWeaponType.axe:
									sfxPlay(ePlayerSoundType.multiBlade);
									break;
								case eWeaponType.mace:
									sfxPlay(ePlayerSoundType.multiBlunt);
									break;
								case eWeaponType.spear:
									sfxPlay(ePlayerSoundType.multiStab);
									break;
								}
							}
							// Both this check and DrainLife read lifeDrain of the current
							// AI.attackMode rather than of the melee entry used for the damage.
							if (attack[(int) AI.attackMode].lifeDrain > 0f) {
								DrainLife(dealtDam);
							}
						}
					}
				}
			}
			// The end check runs every frame in any state. It restores the melee hand pose, plays
			// the uncast sound and stops the wild blow loop on its speaker.
			if (Time.time - AI.wildBlowStart > AI.wildBlowDuration) {
				AI.wildBlow = false;
				activateHandMelee();
				remote.gameControl.SfxPlay(eUIsoundType.buffUncast);
				meshWildBlow.SetActive(false);
				sfxStop(ePlayerSoundType.wildBlow);
			}
		}
		#endregion

		switch (AI.state) {

		#region skill
		// A skill lasts skillDuration seconds from skillStartTime, then the hero returns to
		// observe. In the hub the weapons are holstered (animator attackMode 5).
		case ePlayerState.skill:
			if (Time.time - AI.skillStartTime > AI.skillDuration) {
				// Tells the input controller that the attack has finished, but only when it asked
				// to be told.
				if (remote.inputControl.waitForBackFromAttack) {
					remote.inputControl.backFromAttack = true;
				}
				
				if (remote.gameControl.dungeon.type == eLevelType.hub) {
					animator.SetFloat("attackMode", 5);
					HolsterAllEquip();
				}
				animator.SetFloat("idleWalkFactor", 0f);
				AI.state = ePlayerState.observe;

                // InitWildBlow with no arguments keeps the stored damage and duration but sets
                // wildBlowStart to now, so the wild blow's duration starts counting again from
                // here.
                if (AI.wildBlow) {
					InitWildBlow();
				}
				// The break skips the look-at below for this frame, because the queued target has
				// already set a new state.
				if (AI.hasQueuedTarget) {
					userGotoTarget(queuedTarget);
					break;
				}
			}
			// A zero vector means the skill was started without a facing point.
			if (AI.skillLookAtPos != Vector3.zero) {
				LookAtPos(AI.skillLookAtPos);
			}
			break;
		#endregion

		#region walk
		// move returns false once the path is used up or blocked, which ends the walk.
		case ePlayerState.walk:
		case ePlayerState.gotoPortal:
            if (!move()) {
				animator.SetFloat("idleWalkFactor", 0f);
				AI.state = ePlayerState.observe;
            }
            break;
		#endregion

		#region trigger
		// On arrival within 2 tiles of the trigger's best tile, the outline is hidden and the
		// trigger runs unless it is already activated. Otherwise the hero paths again, which
		// recovers from a blocked path.
		case ePlayerState.gotoTrigger:
			if (!move()) {
				if (Vector2Int.Distance(movement.tile, AI.targetTrigger.bestPos) < 2f) {
					if (!AI.targetTrigger.activated) {
						remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.hideOutline);
						remote.triggerControl.ExecTrigger(AI.targetTrigger);
					}
					animator.SetFloat("idleWalkFactor", 0f);
					AI.state = ePlayerState.observe;
				} else {
					initGotoTrigger();
				}
			}
			break;
		#endregion

		#region NPC
		// Talking needs the hero within 2 units and the NPC idle for at least its talkDelay.
		// Otherwise initGotoNPC either talks right away or paths again.
		case ePlayerState.gotoNPC:
			if (!move()) {
				if (Vector3.Distance(transform.position, AI.targetNPC.transform.position) < 2f && Time.time - AI.targetNPC.AI.idleStart > AI.targetNPC.AI.talkDelay) {
					InitTalkToNPC();
					animator.SetFloat("idleWalkFactor", 0f);
					AI.state = ePlayerState.observe;
				} else {
					initGotoNPC();
				}
			}
			break;
		#endregion

		#region hit
		// The hit stun lasts hitRecoveryDuration. Setting hitRecoveryLastTime starts the
		// hitRecoveryDelay cooldown that GetDamage checks before another stun.
		case ePlayerState.hit:
            if (Time.time - defense.hitRecoveryStartTime > defense.hitRecoveryDuration) {
				defense.hitRecoveryLastTime = Time.time;
				if (AI.hasQueuedTarget) {
					userGotoTarget(queuedTarget);
				} else {
	                AI.state = ePlayerState.observe;
				}
            }
			break;
		#endregion

        #region followEnemy
		// With line of sight, a ranged hero attacks once the target is on screen and a melee hero
		// once it is within melee range. Otherwise move(true) keeps chasing and repaths when the
		// enemy changes tiles.
		case ePlayerState.following:
			if (AI.targetEnemy != null) {
				if (AI.targetEnemy.AI.lineOfSightToPlayer) {
					if (AI.attackMode == eAttackMode.ranged) {
						if (AI.targetEnemy.AI.isOnScreen) {
							InitAttackState();
							break;
						}
					} else {
						if (AI.targetEnemy.distanceToPlayer < AI.meleeRange) {
							InitAttackState();
							break;
						}
					}
				}

				if (!move(true)) {
					animator.SetFloat("idleWalkFactor", 0f);
					AI.state = ePlayerState.observe;
				}
			} else {
				animator.SetFloat("idleWalkFactor", 0f);
				AI.state = ePlayerState.observe;
				AI.autoFight = false;
            }
			break;
		#endregion

		#region melee
		// Melee timeline, measured from startTime with duration s: the start sound at 0.45 s, the
		// hit at 0.66 s, the end at s. Example with s = 1.2: sound at 0.54, hit at 0.792, end at
		// 1.2 seconds.
		case ePlayerState.meleeAttack:
			if (AI.attackStarted) {
                if (AI.waitForSound && Time.time - attack[(int)AI.attackMode].startTime > attack[(int)AI.attackMode].speed * 0.45f) {
                    if (userAttackList.Count > 0) {
                        if (userAttackList[0].particleStartAttack != null) {
                            Destroy(Instantiate(userAttackList[0].particleStartAttack, transform.position, transform.rotation), 1f);
                        }
                        if (userAttackList[0].soundFXStartAttack != null) {
							// Slot 0 of the skill sound type is overwritten with the skill's own
							// clip before playing, so that sound type is reused for every user
							// attack sound.
							soundClip[(int) ePlayerSoundType.skill].clip[0] =  userAttackList[0].soundFXStartAttack;
                            sfxPlay(ePlayerSoundType.skill);
                        } else {
                            sfxPlay(ePlayerSoundType.weapon);
                        }
                    } else {
                        sfxPlay(ePlayerSoundType.weapon);
                    }
                    AI.waitForSound = false;
                }

                // Clearing attackStarted makes the hit resolve only once per swing.
                if (Time.time - attack[(int)AI.attackMode].startTime > attack[(int)AI.attackMode].speed * 0.66f) {
                    AI.attackStarted = false;
                    AI.attackEnding = true;

                    // hit Enemy
                    HitEnemy(AI.targetEnemy);

                }
                else if (AI.targetEnemy != null) {
                    LookAtPos(AI.targetEnemy.transform.position);
                }
                
            } else {
                // At the end of a swing the next step is chosen in this order: resume wild blow,
                // run the queued target, repeat on the tapped target, start the next queued skill,
                // then holster in the hub or go back to auto-fighting.
                if (AI.attackEnding && Time.time - attack[(int)AI.attackMode].startTime > attack[(int)AI.attackMode].speed) {
                    AI.state = ePlayerState.finishedAttack;
                    AI.attackEnding = false;
					if (remote.inputControl.waitForBackFromAttack) {
						remote.inputControl.backFromAttack = true;
					}
                    if (AI.wildBlow) {
                        InitWildBlow();
                    } else if (AI.hasQueuedTarget) {
						AdjustAutoTargeting(eTargetingWeight.min);
						AI.autoFight = false;
						userGotoTarget(queuedTarget);
                    } else {
                        if (AI.targetEnemy != null) {
							// The swing repeats only when the current target is the one the player
							// tapped and it is alive. A dead tapped target clears
							// haveNextTargetEnemy so ChooseAttacker may pick freely.
							if (AI.targetEnemy == AI.nextTargetEnemy) {
								if (AI.targetEnemy.AI.isAlive) {
									InitAttackState();
									break;
								} else {
									AI.haveNextTargetEnemy = false;
								}
							}
						}
                        if (userAttackList.Count > 0) {
                            InitAttackState();
                        } else {
							// In the hub the state stays finishedAttack, which no case handles, so
							// the hero stands idle until new input.
							if (remote.gameControl.dungeon.type == eLevelType.hub) {
								animator.SetFloat("attackMode", 5);
								HolsterAllEquip();
							} else {
								AdjustAutoTargeting(eTargetingWeight.min);
	                            AI.autoFight = true;
		                        AI.state = ePlayerState.observe;
							}
                        }
                    }
                }
            }
			break;
		#endregion

        #region ranged
		// Same timeline as melee without the separate start sound: the missile is launched at 0.66
		// of the duration, and launchMissile plays its own sound.
		case ePlayerState.rangedAttack:
			if (AI.attackStarted) {
                if (Time.time - attack[(int) eAttackMode.ranged].startTime > attack[(int) eAttackMode.ranged].speed * 0.66f) {
                    AI.attackStarted = false;
                    AI.attackEnding = true;

                    // launch missile
                    launchMissile();
                }
                else if (AI.targetEnemy != null) { 
                    LookAtPos(AI.targetEnemy.transform.position);
                }
                
            } else {
                if (AI.attackEnding && Time.time - attack[(int) eAttackMode.ranged].startTime > attack[(int) eAttackMode.ranged].speed) {
                    AI.state = ePlayerState.finishedAttack;
                    AI.attackEnding = false;
					if (remote.inputControl.waitForBackFromAttack) {
						remote.inputControl.backFromAttack = true;
					}
                    if (AI.wildBlow) {
                        InitWildBlow();
                    } else if (AI.hasQueuedTarget) {
						AdjustAutoTargeting(eTargetingWeight.min);
						AI.autoFight = false;
						userGotoTarget(queuedTarget);
                    } else {
                        if (AI.targetEnemy != null) {
							if (AI.targetEnemy == AI.nextTargetEnemy) {
								if (AI.targetEnemy.AI.isAlive) {
									InitAttackState();
									break;
								} else {
									AI.haveNextTargetEnemy = false;
								}
							}
						}
                        if (userAttackList.Count > 0) {
                            InitAttackState();
                        } else {
							if (remote.gameControl.dungeon.type == eLevelType.hub) {
								animator.SetFloat("attackMode", 5);
								HolsterAllEquip();
							} else {
	                            AdjustAutoTargeting(eTargetingWeight.min);
		                        AI.autoFight = true;
								AI.state = ePlayerState.observe;
							}
                        }
                    }
                }
            }
			break;
		#endregion

		#region observe
		// While bad enemies exist, the target is chosen again every frame. With auto-fight on, the
		// hero attacks or follows within agroRange. With it off, the hero only reacts within half
		// that range. Example: agroRange 10 gives 10 and 5.
		case ePlayerState.observe:
			if (remote.spawnControl.enemies[(int) eFaction.bad].Count > 0) {
				if (AI.targetEnemy != null) {
					AI.targetEnemy.Select(false);
				}
				AI.targetEnemy = ChooseAttacker();
				if (AI.targetEnemy == null) { break; }
					
				AI.attackMode = GetAttackMode(AI.targetEnemy);

				if (AI.autoFightModeOn && AI.autoFight && AI.targetEnemy.distanceToPlayer < AI.agroRange) {
					if (AI.targetEnemy.AI.isOnScreen && AI.targetEnemy.AI.lineOfSightToPlayer && AI.targetEnemy.AI.isAlive) {
						InitAttackState();
					} else {
						initFollow();
					}
				} else if (AI.autoFightModeOn && !AI.autoFight && AI.targetEnemy.distanceToPlayer < AI.agroRange / 2f) {
					// Attacking directly needs attackRange and line of sight; otherwise the hero
					// follows first.
					if (AI.targetEnemy.distanceToPlayer < AI.attackRange && AI.targetEnemy.AI.lineOfSightToPlayer) {
						InitAttackState();
					} else {
						initFollow();
					}
				}
			}
			break;
		#endregion

		}
    }
    #endregion

    #region move functions

    /// <summary>
    /// Advances the hero one frame along movement.path, integrating step * speed * deltaTime on x
    /// and z. Returns true while moving. Returns false when the path is empty or blocked, when the
    /// last waypoint is reached, or, when following, when no enemy is chosen after entering a new
    /// tile.
    /// </summary>
    bool move(bool follow = false) {
        if (movement.path != null && movement.path.Count > 0) {
            // A local copy: sliding changes only this frame's direction, so the stored diagonal is
            // tried again next frame.
            Vector2 step = movement.step;
            Vector3 pos = new Vector3(transform.position.x + step.x * movement.speed * Time.deltaTime,transform.position.y, transform.position.z + step.y * movement.speed * Time.deltaTime);
            Vector2Int newTile = Dungeon_Control.Pos2Tile(pos);

            // Collision Detection
            if (movement.tile != newTile) {
                if (remote.dungeonControl.TileHasEntity(newTile,eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(newTile)) {
                    
                    if (step.x > 0) { step.x = 1f; } else { step.x = -1f; }
                    pos = new Vector3(transform.position.x + step.x * movement.speed * Time.deltaTime, transform.position.y, transform.position.z);
                    newTile = Dungeon_Control.Pos2Tile(pos);
                    
                    if (movement.tile != newTile) {
                        if (remote.dungeonControl.TileHasEntity(newTile, eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(newTile)) {

                            if (step.y > 0) { step.y = 1f; } else { step.y = -1f; }
                            pos = new Vector3(transform.position.x, transform.position.y, transform.position.z + step.y * movement.speed * Time.deltaTime);
                            newTile = Dungeon_Control.Pos2Tile(pos);

                            if (movement.tile != newTile) {
                                if (remote.dungeonControl.TileHasEntity(newTile, eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(newTile)) {
                                    movement.path.Clear();
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // Entering a new tile handles any untouched trigger there. Chests, breakables and
            // shrines run at once when their auto-open option is on, otherwise they are only
            // opened. Stashes and arcade entries and exits are only opened.
            if (movement.tile != newTile) {
                TriggerClass newTrigger = remote.dungeonControl.TileHasUntouchedTrigger(newTile);
                if (newTrigger != null && newTrigger.activated == false) {
                    switch (newTrigger.type) {
                        case eTriggerType.chest:
                        case eTriggerType.breakable:
                            if (AI.autoOpenChests) {
                                remote.triggerControl.ExecTrigger(newTrigger);
                            } else if (!newTrigger.open) {
                                remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, newTrigger);
                            }
                            break;
                        case eTriggerType.shrine:
                            if (AI.autoOpenShrines) {
                                remote.triggerControl.ExecTrigger(newTrigger);
                            } else if (!newTrigger.open) {
                                remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, newTrigger);
                            }
                            break;
						case eTriggerType.stash:
							if (!newTrigger.open) {
                                remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, newTrigger);
                            }
							break;
						case eTriggerType.arcadeExit:
						case eTriggerType.arcadeEntry:
							if (!newTrigger.open) {
							    remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, newTrigger);
							}
						    break;
                    }
                    movement.lastStepOnTrigger = newTrigger;
                } else if (newTrigger == null) {
                    movement.lastStepOnTrigger = null;
                }
                // Clear the old tile before marking the new one, so the player's entity mark sits
                // on exactly one tile.
                ClearTile(movement.tile);
                movement.tile = newTile;
                SetTile(movement.tile);

                // Every tile change picks the target again. When following, the hero repaths only
                // if the chosen enemy's tile differs from the one used for the last path, so A*
                // does not run on every step.
                if (remote.spawnControl.enemies[(int) eFaction.bad].Count > 0) {
                    if (AI.targetEnemy != null) {
                        AI.targetEnemy.Select(false);
                    }
                    AI.targetEnemy = ChooseAttacker();
                    if (AI.targetEnemy != null) {
                        if (follow && AI.targetEnemy.movement.tile != movement.oldAttackerTile) {
                            // repath
                            movement.oldAttackerTile = AI.targetEnemy.movement.tile;
                            List<Vector2Int> newPath = GetNewPath(AI.targetEnemy.movement.tile);
                            if (newPath.Count > 0) {
                                movement.path = newPath;
                                movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                            }
                        }
                    } else if(follow) {
                        return false;
                    }
                }
                
                // A waypoint counts as reached when the tile matches, not by distance. The
                // direction is then recomputed from the current position to the centre of the next
                // waypoint.
                if (movement.tile == movement.path[0]) {
                    movement.path.RemoveAt(0);
                    if (movement.path.Count == 0) {
                        return false;
                    } else {
                        movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                    }
                }
            }

            // Height comes from the dungeon, and turning towards the new position faces the hero
            // along its direction of travel.
            pos.y = Dungeon_Control.GetHeight(pos);
            LookAtPos(pos);
            transform.position = pos;
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Builds a tile path to target. When checkTileLoS returns the target itself, no A* search
    /// runs. Otherwise MakePath searches with the hero's depth limit. If that yields null or
    /// nothing, the path is just the tile checkTileLoS returned, so the result is never empty.
    /// </summary>
    List<Vector2Int> GetNewPath(Vector2Int target) {
        if (remote.triggerControl.outlineTrigger != null) {
            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.hideOutline);
        }
        List<Vector2Int> newPath = new List<Vector2Int>();
        Vector2Int targetNearest = remote.dungeonControl.checkTileLoS(movement.tile, target);  
        if (targetNearest != target) {
            newPath = remote.dungeonControl.MakePath(transform.position, Dungeon_Control.Tile2Pos(target),movement.AStarDepth);
        }

        if (newPath == null || newPath.Count < 1) {
            newPath = new List<Vector2Int>();
            newPath.Add(targetNearest);
        }
        return (newPath);
    }

    /// <summary>
    /// Frees the tile in the dungeon's tile map by setting its entity to none.
    /// </summary>
    private void ClearTile(Vector2Int pos) {
        remote.dungeonControl.tileMap[pos.x,pos.y].entity = eTileEntity.none;
    }

    /// <summary>
    /// Marks the tile as the player's and updates the minimap and sector. The minimap cell is the
    /// tile divided by scaleFoW: with scaleFoW 4, tile (9,13) lies in cell (2,3). Entering a new
    /// cell calls UpdateMinimap with the extra true flag. Outside the hub every tile updates the
    /// minimap.
    /// </summary>
    private void SetTile(Vector2Int pos) {
        remote.dungeonControl.tileMap[pos.x,pos.y].entity = eTileEntity.player;
        Vector2Int minimapTile = pos / remote.minimapControl.scaleFoW;
        if (minimapTile != movement.minimapTileLast) {
            movement.minimapTileLast = minimapTile;
            if (remote.gameControl.dungeon.type != eLevelType.hub) {
                remote.minimapControl.UpdateMinimap(new Vector2(movement.tile.x, movement.tile.y),true);
            }
        } else {
            if (remote.gameControl.dungeon.type != eLevelType.hub) {
                remote.minimapControl.UpdateMinimap(new Vector2(movement.tile.x, movement.tile.y));
            }
        }
        
        // On a sector change the hero is reparented under the new sector's LOGIC object and
        // occlusion is updated from the previous to the new sector.
        int newSector = remote.dungeonControl.tileMap[pos.x,pos.y].sector;
        if (movement.sectorNow != newSector) {
            remote.gameControl.InitTutorialHint(7);

            movement.sectorLast = movement.sectorNow;
            movement.sectorNow = newSector;
            transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;
            remote.dungeonControl.UpdateSectorOcclusion(movement.sectorNow,movement.sectorLast);
        }
    }

    /// <summary>
    /// Turns the hero on the horizontal plane only. Slerp with deltaTime * 10 closes about a sixth
    /// of the remaining angle per frame at 60 frames per second. A zero direction is skipped
    /// because LookRotation needs a non-zero vector.
    /// </summary>
    void LookAtPos(Vector3 target) {
        
        Vector3 lookPos = new Vector3 (target.x, 0f, target.z) - new Vector3 (transform.position.x, 0f, transform.position.z);
        lookPos = lookPos.normalized;
        if (lookPos != Vector3.zero) {
            Quaternion rotation = Quaternion.LookRotation (lookPos);

            transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime*10f);
        }
        
    }
    #endregion

    #region state inits

    /// <summary>
    /// Paths to the target enemy's tile, records that tile for later repath checks and switches to
    /// following with auto-fight on.
    /// </summary>
    private void initFollow() {
        movement.path = GetNewPath(AI.targetEnemy.movement.tile);
        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            movement.oldAttackerTile = AI.targetEnemy.movement.tile;
            animator.SetFloat("idleWalkFactor", 1f);
            AI.state = ePlayerState.following;
            AI.attackStarted = false;
            AI.attackEnding = false;
            AI.autoFight = true;
        }
    }

    /// <summary>
    /// Starts a plain walk to a tile; auto-fight is turned off so observe will not pull the hero
    /// back into combat.
    /// </summary>
    private void initWalk(Vector2Int gotoPos) {
         movement.path = GetNewPath(gotoPos);

        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            
            AI.state = ePlayerState.walk;
            AI.attackStarted = false;
            AI.attackEnding = false;
            animator.SetFloat("idleWalkFactor", 1f);
            AI.autoFight = false;
        }
    }

    /// <summary>
    /// Direction-driven walking: the joystick vector is rotated by joystickAngle around z. The path
    /// gets one entry, (1000,1000). move only removes an entry when the hero's tile equals it, so
    /// the walk keeps going until initJoystickStop clears the path or a block ends it.
    /// </summary>
    public void initJoystickMove(Vector2 origin, Vector2 pos, float joystickAngle) {
        AdjustAutoTargeting(eTargetingWeight.max);
        movement.step = Quaternion.AngleAxis(joystickAngle, Vector3.forward) * (pos - origin).normalized;

        if (AI.state != ePlayerState.walk) {
            movement.path.Clear();
            movement.path.Add(new Vector2Int(1000,1000));
            
            AI.state = ePlayerState.walk;
            AI.attackStarted = false;
            AI.attackEnding = false;
            animator.SetFloat("idleWalkFactor", 1f);
            AI.autoFight = false;
        }
    }

    /// <summary>
    /// Ends a joystick walk and lowers the direction weight for auto-targeting.
    /// </summary>
    public void initJoystickStop() {
        movement.path.Clear();
        animator.SetFloat("idleWalkFactor", 0f);
        AI.state = ePlayerState.observe;
        AdjustAutoTargeting(eTargetingWeight.low);
    }

    /// <summary>
    /// Paths to the trigger's best tile and shows its outline while the hero walks there.
    /// </summary>
    private void initGotoTrigger() {
        movement.path = GetNewPath(AI.targetTrigger.bestPos);

        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            animator.SetFloat("idleWalkFactor", 1f);
            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showOutline,AI.targetTrigger);
            AI.state = ePlayerState.gotoTrigger;
        }
    }

    /// <summary>
    /// Talks at once when already close enough and the NPC is ready; otherwise walks to a free tile
    /// next to the NPC. If no path results, the path is cleared and a refusal sound plays.
    /// </summary>
    private void initGotoNPC() {
		if (Vector3.Distance(transform.position, AI.targetNPC.transform.position) < 2f && Time.time - AI.targetNPC.AI.idleStart > AI.targetNPC.AI.talkDelay) {
			animator.SetFloat("idleWalkFactor", 0f);
			AI.state = ePlayerState.observe;
			InitTalkToNPC();
		} else {
			movement.path = GetNewPath(getNpcTalkPos(AI.targetNPC.transform.position));
			if (movement.path != null && movement.path.Count > 0) {
				movement.step = GetStep(transform.position,Dungeon_Control.Tile2Pos(movement.path[0]));
				animator.SetFloat("idleWalkFactor", 1f);
				AI.state = ePlayerState.gotoNPC;
			} else {
				movement.path.Clear();
				remote.gameControl.SfxPlay(eUIsoundType.cannotDo);
			}
		}
    }

    /// <summary>
    /// Greets with a random clip and posts a dungeonNPCTriggered event to the quest manager. The
    /// merchant store, or the crafting and inventory panels, open only when no other GUI mode is
    /// on.
    /// </summary>
    private void InitTalkToNPC() {
        remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.speak,AI.targetNPC.sfxHello[Random.Range(0,AI.targetNPC.sfxHello.Length - 1)]);
        EventClass newEvent = new EventClass();
        newEvent.eventID = eEventID.dungeonNPCTriggered;
        newEvent.npc = AI.targetNPC;
        newEvent.dungeon = remote.gameControl.dungeon;
        remote.questControl.EventListener(newEvent);
        if (remote.gameControl.guiInfo[(int)eGuiMode.none].on && AI.targetNPC.npcFunction == eNPCFunction.merchant) {
            AI.targetNPC.animator.SetTrigger("idle");
            AI.targetNPC.AI.state = eNPCState.talkWithPlayer;
            AI.targetNPC.AI.idleStart = Time.time;
            remote.merchantControl.OpenStore(AI.targetNPC,lvl);
            remote.merchantControl.waitMouseUp = true;
			remote.gameControl.setGUI(eGuiMode.merchant,true);
        } else if (remote.gameControl.guiInfo[(int)eGuiMode.none].on && AI.targetNPC.npcFunction == eNPCFunction.crafter) {
			remote.gameControl.setGUI(eGuiMode.crafting,true);
            remote.gameControl.setGUI(eGuiMode.inventory,true);
        }
        animator.SetFloat("idleWalkFactor", 0f);
        AI.state = ePlayerState.observe;
    }

    /// <summary>
    /// Looks at the eight tiles around the NPC and returns the empty one nearest the hero. Example:
    /// NPC on (10,10), hero on (13,10), free neighbours (11,10) and (9,11): (11,10) wins at
    /// distance 2. With no free neighbour, (0,0) is returned.
    /// </summary>
    private Vector2Int getNpcTalkPos(Vector3 goalPos) {
        Vector2Int targetPos = Dungeon_Control.Pos2Tile(goalPos);
        List<Vector2Int> possiblePos = new List<Vector2Int>();
        for (int x = -1; x < 2; x++) {
            for (int y = -1; y < 2; y++) {
                Vector2Int checkTile = new Vector2Int(targetPos.x + x, targetPos.y + y);
                if (checkTile != targetPos && remote.dungeonControl.TileIsEmpty(checkTile)) {
                    possiblePos.Add(checkTile);
                }
            }
        }

        if (possiblePos.Count > 0) {
            targetPos = possiblePos[0];
            foreach (Vector2Int checkPos in possiblePos) {
                if (Vector2Int.Distance(movement.tile,checkPos) < Vector2Int.Distance(movement.tile,targetPos)) {
                    targetPos = checkPos;
                }
            }
            return targetPos;
        }
        return new Vector2Int(0,0);
    }

    /// <summary>
    /// Does nothing when the hero already stands on the portal tile.
    /// </summary>
    private void initGotoPortal() {
        if (AI.portalPos != movement.tile) {
            movement.path = GetNewPath(AI.portalPos);
    
            if (movement.path != null && movement.path.Count > 0) {
                movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                animator.SetFloat("idleWalkFactor", 1f);
                AI.state = ePlayerState.gotoPortal;
            }
        }
    }

    /// <summary>
    /// Normalised direction from a to b on the x/z plane. It is zero when both points coincide.
    /// </summary>
    Vector2 GetStep(Vector3 a, Vector3 b) {
        Vector2 v1 = new Vector2(a.x,a.z);
        Vector2 v2 = new Vector2(b.x,b.z);

		return (v2 - v1).normalized;
    }

    #endregion

    /// <summary>
    /// Puts the hero into the skill state for duration seconds with the given animation clip and
    /// hand pose. Update's skill case ends it and turns towards lookAt while it runs.
    /// </summary>
    public void InitSkill(float skillClip, float duration, eAttackMode attackMode, Vector3 lookAt) {
        AI.attackMode = attackMode;
		animator.SetFloat("idleWalkFactor", 0f);
		if (attackMode == eAttackMode.melee) {
			activateHandMelee();
		} else {
			activateHandRanged();
		}
		animator.SetFloat("SkillClip",skillClip);
		animator.SetTrigger("Skill");
		AI.state = ePlayerState.skill;
        AI.skillDuration = duration;
        AI.skillStartTime = Time.time;
		AI.skillLookAtPos = lookAt;
		AI.attackStarted = false;
		AI.attackEnding = false;
    }

	/// <summary>
	/// Both damage and duration must be positive to replace the stored values. The start time is
	/// always reset. The visual loop starts only outside attack and skill states; otherwise the end
	/// of that attack calls this again.
	/// </summary>
	public void InitWildBlow(float damage = 0, float duration = 0) {
		AI.wildBlow = true;
		if (damage > 0f && duration > 0f) {
			AI.wildBlowDamage = damage;
			AI.wildBlowDuration = duration;
		}
		AI.wildBlowStart = Time.time;
		if (AI.state != ePlayerState.meleeAttack && AI.state != ePlayerState.rangedAttack && !AI.attackStarted && AI.state != ePlayerState.skill) {
			AI.attackStarted = false;
			AI.attackEnding = false;
            activateHandMelee();
            animator.SetFloat("attackMode", 6);
			meshWildBlow.SetActive(true);
			sfxPlay(ePlayerSoundType.wildBlow);
        }
    }

	void InitObserveState() {
		animator.SetFloat("idleWalkFactor", 0f);
		AI.state = ePlayerState.observe;
	}

    /// <summary>
    /// Sets up the next swing. Entry 0 of the user attack list takes priority. Without one, an auto
    /// attack is used, unless the last skill button is still held, which drops the hero to observe
    /// instead. A target out of reach for the chosen mode switches to following. A user attack
    /// still plays without a target.
    /// </summary>
    void InitAttackState(eAttackMode attackMode = eAttackMode.auto) {

		if (AI.dead || AI.wildBlow) {
			InitObserveState();
			return;
		}
		UserAttack userAttack = null;

        if (userAttackList.Count > 0) {
			AI.currentAttackIsAutoAttack = false;
			AI.currentAttackButtonID = userAttackList[0].skillButtonIndex;
            userAttack = userAttackList[0];
        } else {
			// A held button with an empty list means the button's attack was used up, so no auto
			// attack starts while it stays pressed.
			if (AI.currentAttackButtonID >= 0 && remote.inputControl.skillButtonPressed[AI.currentAttackButtonID]) {
				InitObserveState();
                return;
			} else {
				AI.currentAttackButtonID = -1;
				AI.currentAttackIsAutoAttack = true;
			}
        }

        if (AI.targetEnemy != null && AI.targetEnemy.AI.isAlive) {
			if (userAttack != null) {
                AI.attackMode = userAttack.attackMode;
				if (userAttack.soundFXStartSkill != null) {
					soundClip[(int) ePlayerSoundType.skill].clip[0] =  userAttack.soundFXStartSkill;
					sfxPlay(ePlayerSoundType.skill);
				}
				if (userAttack.particleStartSkill != null) {
				    Destroy(Instantiate(userAttack.particleStartSkill, transform.position,transform.rotation),1f);
				}
                // These overrides stay until UpdateStats recomputes speed. RemoveUserAttack does
                // that when the attack's updatePlayerStats flag is set, and also hides moveFX.
                if (userAttack.enableMoveFX) {
                    moveFX.SetActive(true);
					movement.speed = init.rushSpeed;
					attack[(int) eAttackMode.melee].speed = 0.2f;

                }
            } else {
                AI.attackMode = attackMode;
                if (attackMode == eAttackMode.auto) {
                    AI.attackMode = GetAttackMode(AI.targetEnemy);
                }
            }

            // Melee and fist need meleeRange; ranged only needs the target on screen.
            if (AI.attackMode == eAttackMode.melee && AI.targetEnemy.distanceToPlayer > AI.meleeRange) {
                initFollow();
                return;
            } else {
                if (AI.attackMode == eAttackMode.fist && AI.targetEnemy.distanceToPlayer > AI.meleeRange) {
                    initFollow();
                    return;
                } else {
                    if (AI.attackMode == eAttackMode.ranged && !AI.targetEnemy.AI.isOnScreen) {
                        initFollow();
                        return;
                    } else {
                        if (AI.autoFightModeOn) {
                            AI.autoFight = true;
                        }
                    }
                }
            }
        } else if (userAttack != null) {
			AI.attackMode = userAttack.attackMode;
		} else {
            InitObserveState();
            return;
        }
		// Hand pose and sound sets follow the chosen mode before the animation starts, so the 0.45
		// start sound plays the right weapon clip.
		SetAnimStats();
		updateAttackSound((int)AI.attackMode);
		AI.waitForSound = true;
		AI.attackStarted = true;
		animator.SetFloat("idleWalkFactor", 0f);

        switch (AI.attackMode) {
            case eAttackMode.fist:
            case eAttackMode.melee:
                AI.state = ePlayerState.meleeAttack;
                break;
            case eAttackMode.ranged:
                AI.state = ePlayerState.rangedAttack;
                break;
        }
        
		
		// The reference time for the whole attack timeline in Update.
		attack[(int) AI.attackMode].startTime = Time.time;

		// The animator speed is the inverse of the attack duration: 0.8 seconds gives 1.25.
		animator.SetFloat("attSpeed", 1f / attack[(int) AI.attackMode].speed);
		// Clips above 1 belong to the skill; otherwise a basic swing alternates randomly between
		// clips 0 and 1.
		if (userAttack != null && userAttack.attackClip > 1f) {
			animator.SetFloat("attackClip", userAttack.attackClip);
		} else {
			if (UnityEngine.Random.value > 0.5f) {
				animator.SetFloat("attackClip", 0);
			} else {
				animator.SetFloat("attackClip", 1f);
			}
		}
        

        animator.SetTrigger("attack");
        

        
    }

	/// <summary>
	/// Sets the hand pose and animator attackMode for the current mode; fist only sets attackMode
	/// 0.
	/// </summary>
	public void SetAnimStats() {
		switch (AI.attackMode) {
			case eAttackMode.fist:
				animator.SetFloat("attackMode", 0);
				break;
			case eAttackMode.melee:
				activateHandMelee();
				break;
			case eAttackMode.ranged:
				activateHandRanged();
				break;
		}
	}

	/// <summary>
	/// Folds all entries of one damage type: x sums the scales, y keeps the longest duration, z the
	/// highest infectOther. Example: poison (5, 3 s, 0) and (7, 2 s, 0.2) give (12, 3, 0.2). With
	/// no match it returns zeros.
	/// </summary>
	Vector3 GetDamageByType(List<DamageClass> damageList, eDamageType type) {
		float scale = 0f;
		float duration = 0f;
		float infect = 0f;
		foreach (DamageClass dam in damageList) {
			if (dam.type == type) {
				scale += dam.scale;
				if (dam.duration > duration) {
					duration = dam.duration;
				}
				if (dam.infectOther > infect) {
					infect = dam.infectOther;
				}
			}
		}

		return new Vector3(scale,duration,infect);
	}

    #region player effects -----

    /// <summary>
    /// Counts the hit, turns auto-fight on, reflects part of the physical damage back to a living
    /// attacker and passes the damage on to GetDamage. Example: reflect 10 total plus 5 melee on 40
    /// physical sends 6 back. Returns the physical sum before any reduction.
    /// </summary>
    public float GetHitByEnemy(Enemy_Control enemy, List<DamageClass> incomingDamage) {

		if (enemy.attack.mode == eEnemyAttackMode.melee) {
			remote.gameControl.dungeon.stats.gotHitMelee++;
		} else if (enemy.attack.mode == eEnemyAttackMode.ranged) {
			remote.gameControl.dungeon.stats.gotHitRanged++;
        }

        // Auto Fight
        if (AI.autoFightModeOn) {
            AI.autoFight = true;
        }

		float physDamage = GetDamageByType(incomingDamage,eDamageType.physic).x;
		if (physDamage > 0f && enemy != null && enemy.life > 0f) {
			float reflectModifier = defense.damReflectTotal;
	        if (enemy.attack.mode == eEnemyAttackMode.melee) {
	            reflectModifier += defense.damReflectMelee;
	        } else if (enemy.attack.mode == eEnemyAttackMode.ranged) {
	            reflectModifier += defense.damReflectRanged;
	        }

			if (reflectModifier > 0f) {
				List<DamageClass> damageReflect = new List<DamageClass>();
				damageReflect.Add(new DamageClass(eDamageType.physic,reflectModifier / 100f * physDamage,0f,0f));
		        enemy.AttackFromPlayer(this,damageReflect,0f,0f,false);
			}
		}

        GetDamage(incomingDamage, enemy.attack.mode);

		if (life < lifeMax / 2f) {
			remote.gameControl.InitTutorialHint(5);
		}

		return physDamage;

    }

	/// <summary>
	/// Applies damage reduction and hit reactions, then turns each entry into damage over time.
	/// Physical entries are reduced in the caller's list itself. Example: 100 with 10 total plus 5
	/// melee reduction becomes 85.
	/// </summary>
	public void GetDamage(List<DamageClass> incomingDamage, eEnemyAttackMode attackMode = eEnemyAttackMode.none) {

		for (int i = 0; i < incomingDamage.Count;i++) {
			if (incomingDamage[i].type == eDamageType.physic) {
				float statReduce = defense.damDecTotal;
				switch (attackMode) {
					case eEnemyAttackMode.melee:
						statReduce += defense.damDecMelee;
						break;
					case eEnemyAttackMode.ranged:
						statReduce += defense.damDecRanged;
						break;
				}

				incomingDamage[i] = new DamageClass(eDamageType.physic,incomingDamage[i].scale - incomingDamage[i].scale * statReduce / 100f,0f,0f);

                // A single reduced physical entry above a quarter of lifeMax stuns the hero, if
                // not already stunned and the recovery delay has passed. Example: lifeMax 300 puts
                // the bar at 75, so 85 stuns.
                if (AI.state != ePlayerState.hit && incomingDamage[i].scale > lifeMax * 0.25f && Time.time - defense.hitRecoveryLastTime > defense.hitRecoveryDelay) {
                    AI.attackStarted = false;
                    sfxPlay(ePlayerSoundType.getSeriousHit);
                    animator.SetTrigger("hit");
                    animator.SetFloat("idleWalkFactor", 0f);
                    AI.state = ePlayerState.hit;
                    defense.hitRecoveryStartTime = Time.time;
                } else {
                    sfxPlay(ePlayerSoundType.getHit);
                }
            }
        }

       
        // Nothing reaches life here directly; every positive entry becomes a DoT entry that
        // GetDamageOverTime drains.
        foreach (DamageClass dam in incomingDamage) {
			if (dam.scale > 0) {
	            DoTClass newDot = new DoTClass();
	            newDot.type = dam.type;
	            newDot.startTime = Time.time;
	            newDot.damage = dam.scale;

	            switch (dam.type) {
	                case eDamageType.poison:
	                case eDamageType.bleeding:
	                    newDot.duration = dam.duration;

	                    if (newDot.type == eDamageType.poison) {
	                        sfxPlay(ePlayerSoundType.poisoned,true);
						}
						// Poison and bleeding keep one entry per type: the higher damage and the
						// longer duration win, and the timer restarts.
						bool isReplace = false;
	                    for (int i = 0; i < DoT.Count; i++) {
	                        if (DoT[i].type == newDot.type) {
								isReplace = true;
	                            if (newDot.damage > DoT[i].damage) { DoT[i].damage = newDot.damage; }
	                            if (newDot.duration > DoT[i].duration) { DoT[i].duration = newDot.duration; }
	                            DoT[i].startTime = Time.time;
	                        }
	                    }
						if (!isReplace) {
		                    DoT.Add(newDot);
						}
						
	                    break;
	                case eDamageType.physic:
	                case eDamageType.fire:
	                case eDamageType.magic:
	                case eDamageType.ice:
	                    // Direct damage types are spread over one second of ticks instead of
	                    // landing at once.
	                    newDot.duration = 1f;
	                    DoT.Add(newDot);
						
						// ADD Walkspeed to PLAYER
						if (dam.type == eDamageType.ice && dam.scale > 0f) {
							// Ice also slows: 50 percent walk speed loss and the ice duration,
							// both scaled by (100 - resistIce) / 100, skipped at the resistance
							// cap. Example: resist 20 and 3 seconds give -40 for 2.4 seconds.
							if (resistIce < init.resistIceMax) {
								float walkSpeedLoss = 50f * (100 - resistIce) / 100f;
								float duration = dam.duration * (100 - resistIce) / 100f;
								AddComponentOverTime(eCompType.walkSpeed, -walkSpeedLoss, duration);
							}
						}
						
	                    break;
	            }
	        }
		}
	}

    /// <summary>
    /// The only place life drops. Called by every DoT tick and by a user attack's self-damage. Fire
    /// and ice are scaled by resistance: 10 fire at 30 resist deals 7. Records the damage, passes
    /// it to the durability update, may auto-drink a full potion, and kills at zero or below.
    /// </summary>
    void ApplyDamage2Life(DamageClass damage) {
        float dam = damage.scale;

        if (damage.type == eDamageType.fire) {
            dam *= (100 - resistFire) / 100f;
        } else if (damage.type == eDamageType.ice) {
            dam *= (100 - resistIce) / 100f;
        }

		life -= dam;
		remote.gameControl.dungeon.stats.gotDamage += dam;

		remote.inventoryControl.UpdateDurability(eAttackMode.ranged,dam);
		if (AI.autoHealActive) {
			if (life < lifeMax * AI.autoHealPercent) {
				DrinkPotion(true);
			}
		}
        if (life <= 0f) {
            PlayerDead();
        }
        UpdateDeathScreen();
    }


    /// <summary>
    /// Puts every bad-faction enemy back to observe and to sleep, and sets AI.dead, which makes
    /// Update return early. It then plays the death animation and sound, hides the interfaces and
    /// shows the revive message.
    /// </summary>
    void PlayerDead() {
        
		lifebarColor = new Color(1f,0f,0f,1f);
		remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select,remote.gameControl.sfxDungeonEvent[(int) eDungeonEventSound.heroDeath]);
        AI.dead = true;
        // Enemy Sleep
        foreach (Enemy_Control enemy in remote.spawnControl.enemies[(int) eFaction.bad]) {
            enemy.AI.state = eEnemyState.observe;
            enemy.AI.doInit = true;
        }

		remote.gameControl.allEnemiesSleep = true;
		remote.spawnControl.SetEnemiesSleep();

        animator.SetFloat("idleWalkFactor", 0f);
        AI.state = ePlayerState.observe;
        AI.attackStarted = false;
        AI.attackEnding = false;
        AI.autoFight = false;
		AI.spawnAfterDeath = true;
        sfxPlay(ePlayerSoundType.die);
        animator.SetTrigger("dead");
		remote.gameControl.HideInterfaces();
		remote.gameControl.InitOnScreenMessage(eMessageType.revive);
    }

    #endregion -----

    #region damage over time
    /// <summary>
    /// Each dotInterval, walks the entries backwards. An expired entry is removed and ends this
    /// tick, so at most one entry expires per tick. Poison duration is cut by poisonCure percent,
    /// but the per-tick damage divides by the full duration. Example: 20 poison over 4 s, cure 25,
    /// interval 0.5: 2.5 per tick for 3 s, 15 in total.
    /// </summary>
    void GetDamageOverTime()
    {
        if (DoT.Count > 0 && Time.time - lastDotTime >= dotInterval) {
            lastDotTime = Time.time;
            for (int i = DoT.Count-1; i >= 0; i--) {
				int cure = 0;
				if (DoT[i].type == eDamageType.poison) {
					cure = poisonCure;
				}
                if (Time.time - DoT[i].startTime > DoT[i].duration * (100 - cure)/100f) {
					if (DoT[i].type == eDamageType.poison) {
						lifebarColor = new Color(1f,0f,0f,1f);
					} else {
						DisableBodyFX(DoT[i].type);
					}
                    DoT.RemoveAt(i);
                    break;
                } else {
					if (DoT[i].type == eDamageType.poison) {
						lifebarColor = new Color(0f,1f,0f,1f);
					}
                    ApplyDamage2Life(new DamageClass(DoT[i].type, DoT[i].damage / DoT[i].duration *  dotInterval,0,0));
                }
                
            }
        }
        
    }

	/// <summary>
	/// A second buff of a type already running only restarts its timer and duration; the old value
	/// is kept and the component is not changed again, so buffs do not stack. A new value is added
	/// to its component (truncated to int), and stats are recomputed.
	/// </summary>
	public void AddComponentOverTime(eCompType componentType, float componentValue,float componentDuration) {
		structComponentOverTime newCom = new structComponentOverTime();
		newCom.type = componentType;
		newCom.value = componentValue;
		newCom.duration = componentDuration;
		newCom.startTime = Time.time;

		for (int i = 0; i < CoT.Count; i++) {
			if (CoT[i].type == newCom.type) {
				newCom.value = CoT[i].value;
				CoT[i] = newCom;
				return;
			}
		}
		setComp(component,componentType,(int) (getComp(component,componentType) + componentValue));
		UpdateStats();
		CoT.Add(newCom);
		if (newCom.type == eCompType.walkSpeed && newCom.value < 0f) {
			lifebarColor = new Color(0f,0f,1f,1f);
		}
	}

    /// <summary>
    /// Removes at most one expired buff per frame, subtracting its value and recomputing stats. The
    /// break is required because the list was changed inside a foreach, which would throw on the
    /// next step.
    /// </summary>
    void ComponentOverTime() {
		if (CoT.Count > 0) {
			foreach (structComponentOverTime compOverTime in CoT) {
				if (Time.time - compOverTime.startTime > compOverTime.duration) {
					setComp(component, compOverTime.type, (int) (getComp(component, compOverTime.type) - compOverTime.value));
					UpdateStats();
					CoT.Remove(compOverTime);
					if (compOverTime.type == eCompType.walkSpeed) {
						lifebarColor = new Color(1f,0f,0f,1f);
					}
					if (compOverTime.type == eCompType.statStrength || compOverTime.type == eCompType.statDexterity || compOverTime.type == eCompType.statVitality) {
						remote.inventoryControl.CheckEquipRequirements();
					}
					remote.gameControl.SfxPlay(eUIsoundType.buffUncast);
					break;
				}
			}
		}
    }

    #endregion -----

    #region user

    /// <summary>
    /// During a non-auto attack or a skill, the target is stored and runs when that attack ends.
    /// Otherwise any auto attack is broken off, user attacks are dropped and auto-fight is turned
    /// off. A position is walked to only if its tile is empty and not the hero's own.
    /// </summary>
    public void userGotoTarget(strQueuedTarget target) {

        if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.state == ePlayerState.skill) {
			if (!AI.currentAttackIsAutoAttack) {
	            queuedTarget = target;
                AI.hasQueuedTarget = true;
	            return;
			}
        }
		AI.attackStarted = false;
		AI.attackEnding = false;

		RemoveUserAttack(true);
        AI.hasQueuedTarget = false;
        AI.autoFight = false;

        switch (target.type) {
            case eQueuedTargetType.position:
                AdjustAutoTargeting(eTargetingWeight.max);
				if (remote.dungeonControl.TileIsEmpty(target.pos) && target.pos != movement.tile) {
					AdjustAutoTargeting(eTargetingWeight.max);
					initWalk(target.pos);
				}
                break;
            case eQueuedTargetType.trigger:
				AdjustAutoTargeting(eTargetingWeight.min);
				// Picks the trigger tile nearest the hero; the trigger's tile list must not be
				// empty. Within 2 tiles the trigger runs at once, otherwise the hero walks there.
				Vector2Int[] arr = target.trigger.tiles.ToArray();
				Vector2Int bestPos = arr[0];
				float dist = Vector2Int.Distance(bestPos,movement.tile);
				foreach (Vector2Int pos in arr) {
					float checkDist = Vector2Int.Distance(movement.tile,pos);
					if (checkDist < dist) {
						dist = checkDist;
						bestPos = pos;
					}
				}
				target.trigger.bestPos = bestPos;

				AI.targetTrigger = target.trigger;

				if (dist < 2f) {
					if (!AI.targetTrigger.activated) {
						remote.triggerControl.ExecTrigger(AI.targetTrigger);
					}
				} else {
					initGotoTrigger();
				}
				break;
            case eQueuedTargetType.npc:
                AI.targetNPC = target.npc;
				initGotoNPC();
                break;
            case eQueuedTargetType.portal:
				AdjustAutoTargeting(eTargetingWeight.min);
                AI.portalPos = target.pos;
                initGotoPortal();
                break;
        }
        if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack) {
            InitObserveState();  // the auto attack broken off above, where the tap leads nowhere
        }
    }

    /// <summary>
    /// During an attack or skill, a different enemy is only marked as the next target, and
    /// ChooseAttacker picks it once the attack ends. Otherwise the hero switches at once: deselects
    /// the old target, shows the new one's info and starts an attack.
    /// </summary>
    public void UserAttackEnemy(Enemy_Control enemy) {

        if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.state == ePlayerState.skill) {
            if (enemy != AI.targetEnemy) {
                if (AI.nextTargetEnemy != null) {
                    AI.nextTargetEnemy.Select(false);
                }
                AI.nextTargetEnemy = enemy;
                AI.haveNextTargetEnemy = true;
				AI.nextTargetEnemy.Select(true);
            }
        } else {
			AI.attackStarted = false;
			AI.attackEnding = false;

	        if (AI.targetEnemy != null) {
	            AI.targetEnemy.Select(false);
	        }
	        
	        AI.targetEnemy = enemy;
	        // the tapped enemy stays the choice while the hero follows it, as one tapped during an attack does (ChooseAttacker)
	        AI.nextTargetEnemy = enemy;
	        AI.haveNextTargetEnemy = true;
				remote.targetControl.InitEnemyInfo(AI.targetEnemy);
				AI.targetEnemy.Select(true);
	        InitAttackState();
        }
    }

    #endregion -----

    #region sounds

    /// <summary>
    /// Plays a random clip of the walk sound type on its speaker.
    /// </summary>
    public void footStep() {
        sfxPlay(ePlayerSoundType.walk);
    }

    #endregion -----

    #region fx

    /// <summary>
    /// Point Distance units ahead of the hero along its facing.
    /// </summary>
    Vector3 getLookAtPos(float Distance) {
        return transform.position + Distance * transform.forward;
    }

    /// <summary>
    /// Launches the ranged shot. The missile effect follows the weapon's elemental damage: fire if
    /// above zero, then poison, then ice. Each can override the one before, and maxDam is only
    /// raised by fire, so poison and ice are each compared with the fire value.
    /// </summary>
    void launchMissile() {
        float maxDam = 0f;
        eMissFX missileFX = eMissFX.physic;

        if (attack[(int) eAttackMode.ranged].damFire > maxDam) {
            maxDam = attack[(int) eAttackMode.ranged].damFire;
            missileFX = eMissFX.fire;
        }
        if (attack[(int) eAttackMode.ranged].damPoison > maxDam) {
            missileFX = eMissFX.poison;
        }
        if (attack[(int) eAttackMode.ranged].damIce > maxDam) {
            missileFX = eMissFX.ice;
        }


        // Shots start 1.5 units above the hero and aim at a living target's collider centre, or 20
        // units ahead at the same height.
        Vector3 pos = transform.position + new Vector3(0f,1.5f,0f);
        Vector3 targetPos;
		targetPos = new Vector3();
        Vector3 lookAtPos = getLookAtPos(20f) + new Vector3(0f,1.5f,0f);
		float lookAtDist = 20f;
        if (AI.targetEnemy != null && AI.targetEnemy.AI.isAlive) {
            lookAtPos = AI.targetEnemy.transform.position + AI.targetEnemy.GetComponent<CapsuleCollider>().center;
			lookAtDist = Vector3.Distance(lookAtPos, pos);
        }

        UserAttack newAttack = null;
        // A ranged user attack at entry 0 is consumed here and can replace the missile effect and
        // the sound.
        if (userAttackList.Count > 0 && userAttackList[0].attackMode == eAttackMode.ranged) {
            newAttack = userAttackList[0];
            RemoveUserAttack();

            if (newAttack.missileFX != eMissFX.none) {
                missileFX = newAttack.missileFX;
            }
            if (newAttack.soundFXStartAttack != null) {
				soundClip[(int) ePlayerSoundType.skill].clip[0] =  newAttack.soundFXStartAttack;
				sfxPlay(ePlayerSoundType.skill);
            } else {
                sfxPlay(ePlayerSoundType.weapon);
            }
            if (newAttack.multiShotArrowCount > 0) {
				// Spread is attackRange / distance * 4 degrees, clamped to 2..10. Extra arrows
				// alternate sides at spread * ceil(i / 2). Example with spread 4 and three arrows:
				// -4, +4, -8 degrees. The centre arrow below is always added.
				float spreadAngle = (AI.attackRange / lookAtDist) * 4f;
				if (spreadAngle > 10f) {
					spreadAngle = 10f;
				} else if (spreadAngle < 2f) {
					spreadAngle = 2f;
				}
                for (int i = 1; i < newAttack.multiShotArrowCount + 1; i++) {
                    spreadAngle *= -1f;
                    targetPos = (lookAtPos - pos).normalized;
					targetPos = Quaternion.AngleAxis(spreadAngle * Mathf.CeilToInt(i / 2f), Vector3.up) * targetPos;
					remote.missControl.launchMissilePlayer(pos, Quaternion.LookRotation(targetPos),AI.pierceChance / 100f, newAttack, missileFX);
                }
            }

        } else {
            sfxPlay(ePlayerSoundType.weapon);
        }
        targetPos = (lookAtPos - pos).normalized;
        remote.missControl.launchMissilePlayer(pos, Quaternion.LookRotation(targetPos),AI.pierceChance / 100f, newAttack, missileFX);
    }

    /// <summary>
    /// Schedules splinter hits on other living enemies within splinterRange of the struck enemy, in
    /// list order, up to splinterCount. Each deals splinterDamage percent of ranged damMax and
    /// starts 0.07 seconds later per unit of distance. Example: 30 percent of 20 gives 6; an enemy
    /// 5 units away is hit 0.35 seconds later.
    /// </summary>
    public void SplinterDamage(Enemy_Control enemy) {
		if (remote.spawnControl.enemies[(int) eFaction.bad].Count < 2) {
			return;
		}
        int hitCount = 0;
		float damage = AI.splinterDamage * attack[(int) eAttackMode.ranged].damMax / 100f;
        for (int i = 0; i < remote.spawnControl.enemies[(int) eFaction.bad].Count; i++) {
            if (remote.spawnControl.enemies[(int) eFaction.bad][i] != null 
				&& remote.spawnControl.enemies[(int) eFaction.bad][i].AI.isAlive
				&& remote.spawnControl.enemies[(int) eFaction.bad][i] != enemy) {
                float distance = Vector3.Distance(remote.spawnControl.enemies[(int) eFaction.bad][i].transform.position,enemy.transform.position);
                if (distance < AI.splinterRange) {
                    hitCount++;
					missileControl.strSplinter newSplinter = new missileControl.strSplinter();
					newSplinter.damage = damage;
					newSplinter.enemy = remote.spawnControl.enemies[(int) eFaction.bad][i];
					newSplinter.startTime = Time.time + distance * 0.07f;
					remote.missControl.splinterList.Add(newSplinter);
                }
                if (hitCount >= AI.splinterCount) {
                    break;
                }
            }
        }
    }

    #endregion -----

    #region attacks
    /// <summary>
    /// The list holds at most two entries: with two already, the second is replaced. A prime attack
    /// clears the list and becomes the only entry. It starts at once unless a non-auto attack is
    /// running or a skill is active; prime attacks also cut into running attacks.
    /// </summary>
    public void AddUserAttack(UserAttack newUserAttack) {

        if (userAttackList.Count > 1) {
            userAttackList[1] = newUserAttack;
        } else {
            userAttackList.Add(newUserAttack);
        }

        if (newUserAttack.primeAttack) {
            RemoveUserAttack(true);
            userAttackList.Add(newUserAttack);
        }
        bool initNow = true;
        if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.attackStarted || AI.attackEnding) {
            if (!AI.currentAttackIsAutoAttack && !newUserAttack.primeAttack) {
                initNow = false;
            }
        }
        if (AI.state == ePlayerState.skill) {
            initNow = false;
        }

        if (initNow) {
            InitAttackState(newUserAttack.attackMode);
        }
    }

    /// <summary>
    /// Undoes the side effects of entry 0 only: recomputes stats if flagged and hides moveFX. It
    /// then drops either that entry or the whole list.
    /// </summary>
    void RemoveUserAttack(bool all = false) {
        if (userAttackList.Count > 0) {
            if (userAttackList[0].updatePlayerStats) {
                UpdateStats();
            }
			if (userAttackList[0].enableMoveFX) {
				moveFX.SetActive(false);
			}
            if (all) {
                userAttackList.Clear();
            } else {
                userAttackList.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Resolves one melee or fist hit, or any call from outside with a given user attack. Ranged
    /// mode allows 20 units. A missing, dead or out-of-range target costs the pending non-auto user
    /// attack and does nothing else.
    /// </summary>
    public void HitEnemy(Enemy_Control enemyToAttack, UserAttack newUserAttack = null) {
		
		float range = AI.meleeRange;
		if (AI.attackMode == eAttackMode.melee) {
            range = AI.meleeRange;
			remote.gameControl.dungeon.stats.attackMelee++;
		} else if (AI.attackMode == eAttackMode.ranged) {
			range = 20f;
			remote.gameControl.dungeon.stats.attackRanged++;
		}
		if (enemyToAttack == null || enemyToAttack.AI.isAlive == false || enemyToAttack.distanceToPlayer > range) {
            if (AI.currentAttackIsAutoAttack == false) {
                RemoveUserAttack();
		    }
			return;
        }

		
		// A still-observing enemy that is hit turns aggressive.
		if (enemyToAttack.AI.state == eEnemyState.observe) {
			enemyToAttack.AI.state = eEnemyState.goAgressive;
			enemyToAttack.AI.doInit = true;
		}

        float knockBack = attack[(int) AI.attackMode].knockBack;
        float stunChance = attack[(int) AI.attackMode].stunChance;

        // A pending melee user attack is consumed by this hit.
        if (AI.attackMode == eAttackMode.melee && userAttackList.Count > 0 && userAttackList[0].attackMode == eAttackMode.melee) {
            newUserAttack = userAttackList[0];
            RemoveUserAttack();
        }

		// Hit chance = 2A/(A+D) * L/(L+Le), clamped to 0.05..0.95. The enemy's defence first drops
		// by the decrease percents; the enemy's own attack mode picks melee or ranged. Example: A
		// 100, D 100, both levels 10: 1 * 0.5 gives 0.5.
		float attRoll = 0f;
		float defenseDecrease = defense.targetDefenseDecTotal + defense.targetDefenseDecMelee;
        if (enemyToAttack.attack.mode == eEnemyAttackMode.ranged) {
            defenseDecrease = defense.targetDefenseDecTotal + defense.targetDefenseDecRanged;
        }
        float enemyDef = enemyToAttack.defense.rating;
        enemyDef -= enemyDef * defenseDecrease / 100f;

        float attRating = attack[(int) AI.attackMode].rating;

        attRoll = 2f * attRating / (attRating + enemyDef) * lvl / (lvl + enemyToAttack.lvl);
        attRoll = Mathf.Clamp(attRoll, 0.05f, 0.95f);

        bool missHit = (Random.value > attRoll);

        // Ranged pierce cuts the block chance proportionally: block 0.3 with pierce 50 gives 0.15.
        float blockRate = enemyToAttack.defense.toBlock;

		if (AI.attackMode == eAttackMode.ranged && AI.pierceChance > 0f) {
			blockRate *= 1f - AI.pierceChance / 100f;
		}
        bool blockHit = (Random.value < blockRate);


		// UserAttack Bonus
		float newUserDamModifier = 1f;
		// The user attack's damage is folded into one entry per eDamageType in enum order, so each
		// type below reads a single summed entry.
		List<DamageClass> newDamageList = new List<DamageClass>();
		if (newUserAttack != null) {
			for (int i = 0; i < System.Enum.GetNames(typeof(eDamageType)).Length;i++ ) {
				newDamageList.Add(new DamageClass((eDamageType) i,GetDamageByType(newUserAttack.damageList, (eDamageType)i).x,GetDamageByType(newUserAttack.damageList, (eDamageType)i).y,GetDamageByType(newUserAttack.damageList, (eDamageType)i).z));
			}
			newUserDamModifier = newUserAttack.damageModifierPhysic;
	        if (newUserAttack.ignoreDefenseRating) { missHit = false; }
	        if (newUserAttack.ignoreCtB) { blockHit = false; }
	        knockBack += newUserAttack.knockBackChance;
	        stunChance += newUserAttack.stunChance;
		}

		
        // Blinded, stunned or fleeing enemies neither dodge nor block, and two-handed melee hits
        // are never missed or blocked.
        if (enemyToAttack.AI.state == eEnemyState.blinded || enemyToAttack.AI.state == eEnemyState.stunned || enemyToAttack.AI.state == eEnemyState.flee) {
        	missHit = false;
			blockHit = false;
		}

		// If 2Hand-> no block"
        if (AI.attackMode == eAttackMode.melee && attEquip[(int) AI.attackMode].twoHand) {
            missHit = false;
            blockHit = false;
        }
		// RollFor Damage
		float dam = UnityEngine.Random.Range(attack[(int) AI.attackMode].damMin, attack[(int) AI.attackMode].damMax);
        dam += GetDamageByType(newDamageList, eDamageType.physic).x;
        dam *= newUserDamModifier;

		critHappened = false;
		if (UnityEngine.Random.value < attack[(int) AI.attackMode].chanceToCrit / 100f) {
			critHappened = true;
            dam *= (attack[(int) AI.attackMode].critDamageMod + 100f) / 100f;
		}

		remote.inventoryControl.UpdateDurability(AI.attackMode);

		// Fire is the weapon's fire plus the skill's fire scaled by the fire modifiers, plus a
		// fraction of physical. Example: skill fire 10 with fireMelee 20 and fireTotal 10 gives
		// 13.
		float attDam = attack[(int) AI.attackMode].damFire;
		float attDamModifier = getComp(component,eCompType.fireMelee);
		if (AI.attackMode == eAttackMode.ranged) {
			attDamModifier = getComp(component,eCompType.fireRanged);
		}
		attDamModifier += getComp(component,eCompType.fireTotal);

		attDam += GetDamageByType(newDamageList, eDamageType.fire).x * (attDamModifier + 100f) / 100f;
        if (newUserAttack != null && newUserAttack.damageFireFromPhys > 0) {
            attDam += dam * newUserAttack.damageFireFromPhys;
        }


		// y holds the ice duration, starting at 3 seconds and raised to the skill's
		// damageIceDuration when that is longer.
		Vector3 attDamIce = new Vector3(0f,3f,0f);

		attDamIce.x = attack[(int) AI.attackMode].damIce;
		float attDamModifier2 = getComp(component,eCompType.iceMelee);
		if (AI.attackMode == eAttackMode.ranged) {
			attDamModifier2 = getComp(component,eCompType.iceRanged);
		}
		attDamModifier2 += getComp(component,eCompType.iceTotal);
		attDamIce.x += GetDamageByType(newDamageList, eDamageType.ice).x * (attDamModifier2 + 100f) / 100f;
        if (newUserAttack != null && newUserAttack.damageIceFromPhys > 0) {
            attDamIce.x += dam * newUserAttack.damageIceFromPhys;
            if (newUserAttack.damageIceDuration > attDamIce.y) {
                attDamIce.y = newUserAttack.damageIceDuration;
            }
        }

		float attDamPModifier = getComp(component,eCompType.poisonMelee);
		if (AI.attackMode == eAttackMode.ranged) {
			attDamPModifier = getComp(component,eCompType.poisonRanged);
		}
		attDamPModifier += getComp(component,eCompType.poisonTotal);

		// Poison keeps the skill's duration and infect values from the fold, scales the skill
		// amount by the poison modifiers, then adds the weapon's poison and any fraction converted
		// from physical.
		Vector3 attDamPoison = GetDamageByType(newDamageList, eDamageType.poison);
		attDamPoison.x *= (attDamPModifier + 100f) / 100f;
		attDamPoison.x += attack[(int) AI.attackMode].damPoison;
        if (newUserAttack != null && newUserAttack.damagePoisonFromPhys > 0) {
            attDamPoison.x += dam * newUserAttack.damagePoisonFromPhys;
            if (newUserAttack.damagePoisonDuration > attDamPoison.y) {
                attDamPoison.y = newUserAttack.damagePoisonDuration;
            }
            if (newUserAttack.infectOther > attDamPoison.z) {
                attDamPoison.z = newUserAttack.infectOther;
            }
        }

		// Bleeding combines the skill's bleeding, a chance-based bleed of bleedingStrength percent
		// of physical, and any converted fraction; y is its duration.
		Vector2 attDamBleeding = new Vector2();
		attDamBleeding.x = GetDamageByType(newDamageList, eDamageType.bleeding).x;
        if (UnityEngine.Random.value < attack[(int) AI.attackMode].chanceBleeding / 100f) {
			attDamBleeding.x += dam * init.bleedingStrength / 100f;
        }
        attDamBleeding.y = GetDamageByType(newDamageList, eDamageType.bleeding).y;
        if (newUserAttack != null && newUserAttack.damageBleedingFromPhys > 0) {
            attDamBleeding.x += dam * newUserAttack.damageBleedingFromPhys;
            if (newUserAttack.damageBleedingDuration > attDamBleeding.y) {
                attDamBleeding.y = newUserAttack.damageBleedingDuration;
            }
        }

        // Physical damage is zeroed only after the conversions, so elemental damage derived from
        // it survives.
        if (newUserAttack != null && newUserAttack.removePhysDamage == true) {
            dam = 0f;
        }


		// A block stops fire, physical and bleeding. A miss still lets fire through but drops
		// physical, bleeding, stun and knockback. Poison and ice apply either way.
		List<DamageClass> damageList = new List<DamageClass>();
		if (!blockHit) {


			if (attDam > 0f) {
				damageList.Add(new DamageClass(eDamageType.fire, attDam,0,0));
			}

	        if (!missHit) {
				if (dam > 0f) {
		            damageList.Add(new DamageClass(eDamageType.physic, dam,0,0));
				}

				if (attDamBleeding.x > 0f) {
					damageList.Add(new DamageClass(eDamageType.bleeding, attDamBleeding.x,attDamBleeding.y,0));
				}
			} else {
				stunChance = 0f;
				knockBack = 0f;
			}
		}

        if (attDamPoison.x > 0f) {
            damageList.Add(new DamageClass(eDamageType.poison, attDamPoison.x,attDamPoison.y,attDamPoison.z));
        }

        if (attDamIce.x > 0f) {
            damageList.Add(new DamageClass(eDamageType.ice, attDamIce.x,attDamIce.y,0));
        }


        if (damageList.Count > 0) {

			List<Enemy_Control> listAttack = new List<Enemy_Control>();
			listAttack.Add(enemyToAttack);
            if (newUserAttack != null) {
                if (newUserAttack.particleImpactAttack != null) {
                    if (newUserAttack.particleImpactOnPlayer) {
                        Destroy(Instantiate(newUserAttack.particleImpactAttack, transform.position, transform.rotation), 1f);
                    } else {
                        Destroy(Instantiate(newUserAttack.particleImpactAttack, enemyToAttack.transform.position + enemyToAttack.GetComponent<CapsuleCollider>().center, Quaternion.identity), 1f);
                    }
                }
                if (newUserAttack.soundFXImpactAttack != null) {
					soundClip[(int) ePlayerSoundType.skill].clip[0] =  newUserAttack.soundFXImpactAttack;
                    sfxPlay(ePlayerSoundType.skill);
                }

                // Area skills add more victims. onTargetPos hits enemies around the target, except
                // that iceBolt instead applies the two slowing mods for 3 seconds. onPlayerPos
                // hits enemies around the hero within the frustum angle; a frustum of 0 skips the
                // angle check.
                if (newUserAttack.range > 0f) {
                    if (newUserAttack.posType == eAttackEffectPosType.onTargetPos) {
                        for (int i = 0; i < remote.spawnControl.enemies[(int) eFaction.bad].Count; i++) {
                            if (remote.spawnControl.enemies[(int) eFaction.bad][i] != enemyToAttack && Vector3.Distance(enemyToAttack.transform.position,remote.spawnControl.enemies[(int) eFaction.bad][i].transform.position) <= newUserAttack.range) {
                                if (newUserAttack.activeSkill == ePlayerSkillType.iceBolt) {
                                    remote.spawnControl.enemies[(int) eFaction.bad][i].AddModOverTime(eEnemyMod.attackSpeed,0.5f,3f,eAuraType.none);
                                    remote.spawnControl.enemies[(int) eFaction.bad][i].AddModOverTime(eEnemyMod.speed,-0.5f,3f,eAuraType.none);
                                } else {
                                    listAttack.Add(remote.spawnControl.enemies[(int) eFaction.bad][i]);
                                }
                            }
                        }
                    } else if (newUserAttack.posType == eAttackEffectPosType.onPlayerPos) {
                        for (int i = 0; i < remote.spawnControl.enemies[(int) eFaction.bad].Count; i++) {
                            if (remote.spawnControl.enemies[(int) eFaction.bad][i] != enemyToAttack && remote.spawnControl.enemies[(int) eFaction.bad][i].distanceToPlayer <= newUserAttack.range) {
                                if (newUserAttack.frustum == 0f || remote.spawnControl.enemies[(int) eFaction.bad][i].angleToPlayer <= newUserAttack.frustum) {
                                    listAttack.Add(remote.spawnControl.enemies[(int) eFaction.bad][i]);
                                }
                            }
                        }
                    }
                }
                
            }
		
            // For each victim, the skill's getDamage fraction of the dealt damage hurts the hero
            // and life drain heals. The first victim plays crit or impact, the second the
            // multi-hit sound.
            float dealtDam = 0f;
            for (int i = 0; i < listAttack.Count; i++) {
                dealtDam = listAttack[i].AttackFromPlayer(this, damageList, stunChance, knockBack, critHappened);
				if (dealtDam > 0f) {
                    if (newUserAttack != null && newUserAttack.getDamage > 0f) {
                        DamageClass damNew = new DamageClass(eDamageType.physic, dealtDam * newUserAttack.getDamage);
                        ApplyDamage2Life(damNew);
                    }
					if (attack[(int) AI.attackMode].lifeDrain > 0f) {
						DrainLife(dealtDam);
					}
				}
				if (i == 0) {
					if (critHappened) {
						sfxPlay(ePlayerSoundType.crit);
					} else {
						sfxPlay(ePlayerSoundType.impact);
					}
				} else if (i == 1) {
					if (AI.attackMode == eAttackMode.ranged) {
						sfxPlay(ePlayerSoundType.multiArrow);
					} else {
						switch (attEquip[(int) eAttackMode.melee].weaponType) {
							case eWeaponType.polearm:
							case eWeaponType.sword:
							case eWeaponType.axe:
								sfxPlay(ePlayerSoundType.multiBlade);
								break;
							case eWeaponType.mace:
								sfxPlay(ePlayerSoundType.multiBlunt);
								break;
							case eWeaponType.spear:
								sfxPlay(ePlayerSoundType.multiStab);
								break;
						}
					}
				}
            }
		}

		// Shows the block text at the enemy or the miss text at the hero through zero-damage
		// messages.
		if (blockHit) {
			sfxPlay(ePlayerSoundType.block);
			DamageClass blockedDam = new DamageClass(eDamageType.bleeding,0);
            remote.gameControl.InitDamageMessage(enemyToAttack.transform.position, blockedDam,false, false, true);
		}
		if (missHit) {
			DamageClass missedHit = new DamageClass(eDamageType.fire,0);
            remote.gameControl.InitDamageMessage(transform.position, missedHit, false, true, false);
		}
    }
    #endregion -----

    #region hp, attack, defense

    #region HP
    /// <summary>
    /// Maps life to the shader offset 0.5 - fraction / 2: full life gives 0, 75 percent gives
    /// 0.125, empty gives 0.5.
    /// </summary>
    public void UpdateLifeBar() {
        lifeMat.SetFloat("_vOffset", 0.5f - life / lifeMax / 2f);
		lifeMat.SetColor("_Color",lifebarColor);
    }

    /// <summary>
    /// Refills lifeReg tenths of the flask per amount unit, capped at full. Example: lifeMax 100,
    /// lifeReg 2, amount 2 gives 40.
    /// </summary>
    void potionRegeneration(int amount) {
        if (potion.lifeMax > 0f) {
            potion.life += potion.lifeMax * potion.lifeReg / 10f * amount;
            if (potion.life > potion.lifeMax) {
                potion.life = potion.lifeMax;
            }
            updatePotionBar();
        }
    }

    /// <summary>
    /// Below a quarter of life the overlay shows with _life = 1 - fraction, so 10 percent life
    /// gives 0.9.
    /// </summary>
    public void UpdateDeathScreen() {

        if (life / lifeMax < 0.25f) {
            deathScreen.enabled = true;
            deathScreen.material.SetFloat("_life",1f-(life / lifeMax));
        } else {
            deathScreen.enabled = false;
        }
    }

    /// <summary>
    /// Needs at least one sip's worth in the flask. A sip gives lifeMax / pullSize (flask 100,
    /// pullSize 4: 25 per sip). A full drink adds the whole flask size and empties it, however much
    /// it held.
    /// </summary>
    public void DrinkPotion(bool fullPotion = false) {
        if (potion.life >= potion.lifeMax / potion.pullSize) {
            remote.gameControl.SfxPlay(eUIsoundType.potionDrink);
            if (fullPotion) {
                life += potion.lifeMax;
                potion.life = 0f;
            } else {
                life += potion.lifeMax / potion.pullSize;
                potion.life -= potion.lifeMax / (potion.pullSize + 0.001f);
            }
            if (life > lifeMax) {
                life = lifeMax;
            }

            if (potion.life < 0f) {
                potion.life = 0f;
            }
            updatePotionBar();
            UpdateDeathScreen();
        }
    }

    /// <summary>
    /// Every lifeRegInterval seconds: refills a present, not-full flask by autoRefill per second,
    /// then applies life regeneration. Negative regeneration pauses below 20 percent of lifeMax, so
    /// it cannot bring the hero below that or kill him.
    /// </summary>
    void LifeRegeneration() {
        if (Time.time - lifeRegIntervalLastTime > lifeRegInterval) {
            lifeRegIntervalLastTime = Time.time;
            if (potion.autoRefill > 0 && potion.lifeMax > 1f && potion.life < potion.lifeMax) {
                potion.life += potion.autoRefill * lifeRegInterval;
                if (potion.life > potion.lifeMax) {
                    potion.life = potion.lifeMax;
                }
                updatePotionBar();
            }


            if (lifeReg != 0f) {
                if (lifeReg < 0f && life < lifeMax * 0.2f) {
                    return;
                }

                life += lifeReg * lifeRegInterval;
                if (life > lifeMax) {
                    life = lifeMax;
                }
                UpdateDeathScreen();

                if (AI.autoHealActive) {
                    if (life < lifeMax * AI.autoHealPercent) {
                        DrinkPotion(true);
                    }
                }
            }
        }
    }
    #endregion

    #region DOT functions
    /// <summary>
    /// Heals lifeDrain percent of the dealt damage: 40 dealt at 5 percent gives 2, capped at
    /// lifeMax.
    /// </summary>
    void DrainLife(float dam) {
        life += dam * attack[(int) AI.attackMode].lifeDrain / 100f;
        if (life > lifeMax) {
            life = lifeMax;
        }
        UpdateDeathScreen();
    }

	/// <summary>
	/// Starts the body effect for a damage type unless it is ice or already playing.
	/// </summary>
	void EnableBodyFX(eDamageType type) {
		if (type != eDamageType.ice) {
			if (!bodyHitFX[(int) type].isPlaying) {
				bodyHitFX[(int) type].Play();
			}
		}
	}

	/// <summary>
	/// Stops the body effect for a damage type; called when a non-poison DoT entry expires.
	/// </summary>
	void DisableBodyFX(eDamageType type) {
		if (type != eDamageType.ice) {
			if (bodyHitFX[(int) type].isPlaying) {
				bodyHitFX[(int) type].Stop();
			}
		}
	}
    #endregion

    #region Audio

    /// <summary>
    /// Plays a random clip of the sound type on its speaker. With checkReady, a busy speaker is
    /// left alone; poison uses this to avoid restarting its sound on every hit. Initialize pads
    /// empty clip sets with one null entry so the index stays valid.
    /// </summary>
    public void sfxPlay(ePlayerSoundType soundType, bool checkReady = false) {
        int speakerID = (int) soundClip[(int) soundType].speakerType;
        if (!checkReady || !soundPlayer[speakerID].speaker.isPlaying) {
            soundPlayer[speakerID].speaker.clip = soundClip[(int) soundType].clip[UnityEngine.Random.Range(0,soundClip[(int) soundType].clip.Length)];
            soundPlayer[speakerID].speaker.Play();
        }
    }

    /// <summary>
    /// Stops the speaker of the given sound type, whatever it is playing.
    /// </summary>
    void sfxStop(ePlayerSoundType soundType) {
        int speakerID = (int) soundClip[(int) soundType].speakerType;
        if (soundPlayer[speakerID].speaker.isPlaying) {
            soundPlayer[speakerID].speaker.Stop();
        }
    }

    #endregion
    #region Target Weight
	/// <summary>
	/// Sets both weights from the lookup tables; the distance weight falls back to min when not
	/// given.
	/// </summary>
	public void AdjustAutoTargeting(eTargetingWeight newDirection, eTargetingWeight newDistance = eTargetingWeight.min) {
		weightDirection = targetWeightDirection[(int) newDirection];
		weightDistance = targetWeightDistance[(int) newDistance];
	}
	
	/// <summary>
	/// Target priority: first the enemy the player tapped, if still listed. Then the lowest-life
	/// bad enemy within melee range. Then the better-weighted of the best visible good-faction unit
	/// and the best bad enemy, where a lower sortWeight wins. Last, the first bad enemy. The chosen
	/// enemy is highlighted and shown in the target panel; with no bad enemies it returns null.
	/// </summary>
	public Enemy_Control ChooseAttacker() {

        Enemy_Control returnAttacker = null;

		if (remote.spawnControl.enemies[(int) eFaction.bad].Count > 0) {

		    if (AI.haveNextTargetEnemy && remote.spawnControl.enemies[(int) eFaction.bad].Contains(AI.nextTargetEnemy)) {
		        returnAttacker = AI.nextTargetEnemy;
		    } else {
                List<Enemy_Control> attackers = new List<Enemy_Control>();
				foreach (Enemy_Control enemy in remote.spawnControl.enemies[(int) eFaction.bad]) {
					if (enemy.distanceToPlayer <= AI.meleeRange) {
						attackers.Add(enemy);
					}
				}
                if (attackers.Count > 0) {
                    sortAiLowLife(attackers);
                    returnAttacker = attackers[0];
                }

                if (returnAttacker == null) {
                    attackers.Clear();
					if (remote.spawnControl.enemies[(int) eFaction.good].Count > 0) {
						foreach (Enemy_Control enemy in remote.spawnControl.enemies[(int) eFaction.good]) {
							if (enemy.AI.lineOfSightToPlayer && enemy.AI.isOnScreen) {
								attackers.Add(enemy);
							}
						}
						if (attackers.Count > 0) {
							sortAiWeight(attackers);
							// This sorts the spawn controller's own list in place, so its order
							// also changes for every other reader.
							sortAiWeight(remote.spawnControl.enemies[(int) eFaction.bad]);
							if (attackers[0].sortWeight < remote.spawnControl.enemies[(int) eFaction.bad][0].sortWeight) {
								returnAttacker = attackers[0];
							} else {
								returnAttacker = remote.spawnControl.enemies[(int) eFaction.bad][0];
							}
						}
					}
                }
		        
		        if (returnAttacker == null) {
	                returnAttacker = remote.spawnControl.enemies[(int) eFaction.bad][0];
		        }
		    }
		}
		remote.targetControl.InitEnemyInfo(returnAttacker);
		if (returnAttacker != null) {
			returnAttacker.Select(true);
		}
        return returnAttacker;
    }

    /// <summary>
    /// Limits a throw point to 6 units from the hero. If the point is off the map or the line to it
    /// hits a collider on layer 9 only, it steps back one unit at a time towards the hero until a
    /// tile is empty and valid. A point that is still off the map falls back to the hero's
    /// position. Returns the tile.
    /// </summary>
    public Vector2Int GetGrenadeTarget(Vector3 pos) {

        // 6m Range limitation 
        if (Vector3.Distance(transform.position,pos) > 6f) {
            pos = transform.position + (pos - transform.position).normalized * 6f;
        }

		RaycastHit hit;
        int layerMask = 1 << 9;

        if (Dungeon_Control.GetHeightCheck(pos) < -50f || Physics.Linecast(transform.position, pos, out hit, layerMask)) {
			
			Vector3 step = (new Vector3(pos.x, 0, pos.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized; 
				
						
			float distance = Vector2Int.Distance(Dungeon_Control.Pos2Tile(transform.position),Dungeon_Control.Pos2Tile(pos));
			for (int i = 0; i < distance; i++) {
				pos -= step;
				if (remote.dungeonControl.TileIsEmpty(Dungeon_Control.Pos2Tile(pos)) && Dungeon_Control.GetHeightCheck(pos) > -50f) {
					break;
				}
			}
        }

        if (Dungeon_Control.GetHeight(pos) < -50f) {
            pos = transform.position;
        }
        return (Dungeon_Control.Pos2Tile(pos));
    }

    /// <summary>
    /// Without an enemy: ranged if a bow is equipped, else melee, else fist. With an enemy and a
    /// ranged weapon, ranged is used if autofightStyle is 0 or distance &gt; meleeRange + distance
    /// * style. Example: meleeRange 2, style 0.5: 5 units gives ranged, 3 units gives melee.
    /// </summary>
    eAttackMode GetAttackMode(Enemy_Control enemy = null) {

        eAttackMode attackMode = eAttackMode.melee;
        if (enemy == null) {
            if (attEquip[(int) eAttackMode.ranged].weapon) {
                attackMode = eAttackMode.ranged;
            } else if (attEquip[(int) eAttackMode.melee].weapon) {
                attackMode = eAttackMode.melee;
            } else {
                attackMode = eAttackMode.fist;
            }
        } else {
            if (attEquip[(int) eAttackMode.ranged].weapon) {
                if (AI.autofightStyle == 0f || enemy.distanceToPlayer > AI.meleeRange + enemy.distanceToPlayer * AI.autofightStyle) {
                    attackMode = eAttackMode.ranged;
                } else {
                    if (attEquip[(int) eAttackMode.melee].weapon) {
                        attackMode = eAttackMode.melee;
                    } else {
                        attackMode = eAttackMode.fist;
                    }
                }
            } else {
                if (attEquip[(int)eAttackMode.melee].weapon) {
                    attackMode = eAttackMode.melee;
                } else {
                    attackMode = eAttackMode.fist;
                }
            }
        }
        return (attackMode);
    }
    #endregion

	#region event listener
	/// <summary>
	/// Ignored while the hero is dead. Losing the current target picks a new one or, with none
	/// left, ends auto-fight and drops user attacks. A flask refills by the enemy's quality plus
	/// one. XP counts in full on a replay, otherwise times experienceScale: 50 at 0.8 gives 40. The
	/// score always gets the unscaled XP.
	/// </summary>
	public void EnemyDied(Enemy_Control deadAi) {

		if (AI.dead) { return; }
            
        if (AI.targetEnemy == deadAi) {
            AI.targetEnemy = ChooseAttacker();
			if (AI.targetEnemy != null && AI.autoFightModeOn && AI.targetEnemy.distanceToPlayer < AI.agroRange) {
				AI.autoFight = true;
			} else if (AI.targetEnemy == null) {
				AI.autoFight = false;
				RemoveUserAttack(true);
			}
            
        }
        if (potion.equiped) {
            potionRegeneration((int) deadAi.quality + 1);
        }
		if (remote.gameControl.arcade.replayed) {
			exp += deadAi.xp;
		} else {
			exp += deadAi.xp * remote.gameControl.dungeon.experienceScale;
		}
		remote.gameControl.arcade.score += deadAi.xp;
        CheckLvlUp();
        UpdateXPBar();
    }
	#endregion

	#region levelUp
    /// <summary>
    /// Raises at most one level per call, even if exp passes several thresholds. Grants stat and
    /// skill points and refills life and flask; UpdateStats runs first so life refills to the new
    /// lifeMax.
    /// </summary>
    public void CheckLvlUp() {
        if (exp >= init.experience[lvl]) {
			remote.gameControl.SfxPlay(eUIsoundType.levelUp);
            lvl++;
            statPoints.avaliable += init.statPointPerLevel;
            remote.gameControl.goStatsButton.SetActive(true);
			remote.gameControl.InitTutorialHint(9);
            skillPointsAvaliable += init.skillPointPerLevel;
            remote.gameControl.goSkillButton.SetActive(true);
			remote.gameControl.InitTutorialHint(10);
            UpdateStats();
			life = lifeMax;
			potion.life = potion.lifeMax;
            UpdateDeathScreen();
			UpdateXPBar();
            updatePotionBar();
			remote.gameControl.InitOnScreenMessage(eMessageType.lvlUp);
        }
    }

	/// <summary>
	/// Adds levels while keeping the progress within the level. Example table 0, 100, 300, 600:
	/// level 2 with exp 150 is 50 in; one more level gives level 3 with exp 350. Unlike CheckLvlUp,
	/// it does not refill the flask or show the buttons.
	/// </summary>
	public void LvlUp(int levelAdd) {
		float xpEarned = exp - init.experience[lvl-1];
		lvl += levelAdd;
		exp = init.experience[lvl-1] + xpEarned;
        statPoints.avaliable += init.statPointPerLevel * levelAdd;
        skillPointsAvaliable += init.skillPointPerLevel * levelAdd;
        UpdateStats();
		life = lifeMax;
        UpdateDeathScreen();
		UpdateXPBar();
        remote.gameControl.SfxPlay(eUIsoundType.levelUp);
	}

    /// <summary>
    /// Bar fill is progress within the level. Example: exp 350 between 300 and 600 gives 50 / 300,
    /// so the offset is about 0.417.
    /// </summary>
    public void UpdateXPBar() {
        float lvlExp = exp - init.experience[lvl-1];
        float lvlExpMax = init.experience[lvl] - init.experience[lvl-1];
        xpBarMaterial.SetFloat("_uOffset", 0.5f - lvlExp / lvlExpMax / 2f);
    }

    /// <summary>
    /// Same offset mapping as the life bar, using the flask fill.
    /// </summary>
    public void updatePotionBar() {
        flaskFxMaterial.SetFloat("_vOffset", 0.5f - potion.life / potion.lifeMax / 2f);
    }
	#endregion

	#region Items
    /// <summary>
    /// True only for identified items whose strength, dexterity, vitality and level requirements
    /// are met by the current totals.
    /// </summary>
    public bool checkItem(ItemClass newItem) {
        if (!newItem.identified || newItem.reqStrength > str || newItem.reqDexterity > dex || newItem.reqVitality > vit || newItem.reqLevel > lvl || !newItem.identified) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With the adjustStatsForItems setting on, spends unspent stat points to meet an item's str,
    /// dex and vit requirements; level and identification cannot be bought.
    /// </summary>
    public bool TryFitItem(ItemClass newItem) {
		if (!remote.gameControl.gameSettings.adjustStatsForItems) {
			return false;
		}
        if (newItem.reqLevel > lvl || !newItem.identified) {
            return false;
        }
        int statPointsRequired = 0;
        if (newItem.reqStrength > str) {
            statPointsRequired += newItem.reqStrength - str;
        }

        if (newItem.reqDexterity > dex) {
            statPointsRequired += newItem.reqDexterity - dex;
        }

        if (newItem.reqVitality > vit) {
            statPointsRequired += newItem.reqVitality - vit;
        }

        int statPointsAvaliable = statPoints.avaliable;
        // A shop level cap limits the usable points to (cap - 1) * points per level minus those
        // already spent. Example: cap 10, 5 per level, 30 spent gives 15.
        if (remote.shopControl.shopInfo.levelCap > 0) {
			int possibleMaxPoints = (remote.shopControl.shopInfo.levelCap - 1) * init.statPointPerLevel - statPoints.dex - statPoints.str - statPoints.vit;
			if (possibleMaxPoints < statPointsAvaliable) {
				statPointsAvaliable = possibleMaxPoints;
			}
		}


        if (statPointsAvaliable >= statPointsRequired) {
            if (newItem.reqStrength > str) {
                statPoints.avaliable -= newItem.reqStrength - str;
                statPoints.str += newItem.reqStrength - str;
            }

            if (newItem.reqDexterity > dex) {
                statPoints.avaliable -= newItem.reqDexterity - dex;
                statPoints.dex += newItem.reqDexterity - dex;
            }

            if (newItem.reqVitality > vit) {
                statPoints.avaliable -= newItem.reqVitality - vit;
                statPoints.vit += newItem.reqVitality - vit;
            }
            UpdateStats();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies an item: base values by item type first, then set bonuses and the item's properties
    /// on the component array, then UpdateStats. If a str, dex or vit property changed, equipment
    /// requirements are checked again.
    /// </summary>
    public void AddItem(ItemClass newItem, bool statsCheck = true) {

    	switch (newItem.type) {
            #region meleeRanged
            case eItemType.melee:
            case eItemType.ranged:
    			int setType = (int) eAttackMode.melee;
    			if (newItem.type == eItemType.ranged) {
    				setType = (int) eAttackMode.ranged;
    			}

    			attEquip[setType].weapon = true;
    			attEquip[setType].twoHand = newItem.twoHand;
    			attEquip[setType].weaponType = newItem.wType;
    			attEquip[setType].damMax = newItem.damMax;
    			attEquip[setType].damMin = newItem.damMin;
    			attEquip[setType].strDamBonus = newItem.strDamBonus;
    			attEquip[setType].dexDamBonus = newItem.dexDamBonus;
    			attEquip[setType].range = newItem.attackRange;
    			attEquip[setType].speed = newItem.attSpeed;
    			attEquip[setType].damFire = newItem.fireDamage;
    			attEquip[setType].damIce = newItem.iceDamage;
    			attEquip[setType].damPoison = newItem.poisonDamage;
    			attEquip[setType].chanceBleeding = newItem.bleedChance;

    			updateItemSound(newItem,setType);

                // A melee weapon sets meleeRange and can only raise attackRange, while a ranged
                // weapon sets attackRange directly.
                if (newItem.type == eItemType.melee) {
                    AI.meleeRange = newItem.attackRange;
                    if (AI.meleeRange > AI.attackRange) {
                        AI.attackRange = AI.meleeRange;
                    }
                    if (newItem.twoHand) {
    					if (newItem.wType == eWeaponType.spear) {
    						killEquip(eEquipType.spear);
                    		addEquip(eEquipType.spear, newItem.modelBody);
    					} else {
    						killEquip(eEquipType.twoHand);
                    		addEquip(eEquipType.twoHand, newItem.modelBody);
    					}
					} else {
						killEquip(eEquipType.oneHand);
                   		addEquip(eEquipType.oneHand, newItem.modelBody);
					}
                    activateHandMelee();
                } else if (newItem.type == eItemType.ranged) {
                    AI.attackRange = newItem.attackRange;
                    killEquip(eEquipType.bow);
                    addEquip(eEquipType.bow, newItem.modelBody);
                    activateHandRanged();
                }
                break;
			#endregion

            case eItemType.armor:
                defEquip.rating += newItem.defense;
                foreach (GameObject arm in armorSlot) {
					arm.SetActive(false);
				}
                armorSlot[newItem.armorSlot].SetActive(true);
                break;

            case eItemType.helm:
                defEquip.rating += newItem.defense;
                killEquip(eEquipType.helmet);
                addEquip(eEquipType.helmet, newItem.modelBody);
                break;

            case eItemType.gloves:
            case eItemType.boots:
				defEquip.rating += newItem.defense;
				break;

            case eItemType.shield:
                defEquip.rating += newItem.defense;
				defEquip.blockChance += newItem.blockChance;
				defEquip.blockDelay += newItem.blockRate;
				AI.hasShield = true;
                killEquip(eEquipType.shield);
                addEquip(eEquipType.shield, newItem.modelBody);
                break;

            case eItemType.potion:
                potion.equiped = true;
				potion.lifeMax = newItem.potionLifeMax;
				potion.lifeReg = newItem.potionLifeReg;
				potion.pullSize = newItem.potionPullSize;
				potion.life = newItem.potionLife;
                if (potion.life > potion.lifeMax) {
                    potion.life = potion.lifeMax;
                }
				goFlaskFx.SetActive(true);
				goFlaskBg.SetActive(true);
                updatePotionBar();
                break;
    	} 


		bool unique = false;
		List<PropertyClassNew> addedProp = new List<PropertyClassNew>();
      
		// Set bonuses are removed before the inventory registers the item and then reapplied as
		// the set's new full property list.
		if (newItem.setData != null) {
			if (RemoveSetProperties()) {
				unique = true;
			}
			remote.inventoryControl.AddSetItem(newItem);
			List<PropertyClassNew> pl = remote.inventoryControl.GetSetProperties();
			foreach (PropertyClassNew prop in pl) {
                addedProp.Add(prop);
			}
		}

		if (newItem.property != null && newItem.property.Count > 0) {
			foreach (PropertyClassNew prop in newItem.property) {
                addedProp.Add(prop);
			}
		}

        if (addedProp != null && addedProp.Count > 0) {
            foreach (PropertyClassNew prop in addedProp) {

                // translate adds the value to the matching component; each type has one entry, so
                // the inner loop breaks on the match. For skill tree bonuses, passive effects are
                // reset before the change and set again afterwards with the new tree additions.
                if (prop.execMode == eExecMode.onPlayer) {
                    if (prop.modType == ePropModType.translate) {
                        for (int i = 0; i < prop.totalComponent.Count; i++) {
                            for (int j = 0; j < component.Length; j++) {
                                if (prop.totalComponent[i] == component[j].type) {
                                    if (prop.totalComponent[i] == eCompType.statStrength || prop.totalComponent[i] == eCompType.statDexterity || prop.totalComponent[i] == eCompType.statVitality) {
                                        component[j].value += prop.value;
										unique = true;
                                    } else if (prop.totalComponent[i] == eCompType.skillTree1 || prop.totalComponent[i] == eCompType.skillTree2 || prop.totalComponent[i] == eCompType.skillTree3) {
										remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
										component[j].value += prop.value;

	                                    remote.skillTreeControl.allSkillsAdd[0] = (int) getComp(component, eCompType.skillTree1);
	                                    remote.skillTreeControl.allSkillsAdd[1] = (int) getComp(component, eCompType.skillTree2);
	                                    remote.skillTreeControl.allSkillsAdd[2] = (int) getComp(component, eCompType.skillTree3);
	                                    remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    } else {
									    component[j].value += prop.value;
									}
                                    break;
                                }
                            }
                        }
                    } else if (prop.modType == ePropModType.assign) {
                        for (int i = 0; i < prop.totalComponent.Count; i++) {
                            setComp(component, prop.totalComponent[i], prop.value);
                        }
                    }
                }
            }
        }

		// In the hub, gear is holstered right after equipping.
		if (remote.gameControl.dungeon.type == eLevelType.hub) {
			animator.SetFloat("attackMode", 5);
			HolsterAllEquip();
		}
        UpdateStats();
		if (unique && statsCheck) {
			remote.inventoryControl.CheckEquipRequirements();
		}
    }

    /// <summary>
    /// Reverses the set properties the inventory currently lists. inventoryGrow drops bags to the
    /// floor by value and bagNumberMax. An item-granted skill is unequipped when its level equals
    /// the bonus. assign properties go back to 0. Returns whether a str, dex or vit value changed.
    /// </summary>
    bool RemoveSetProperties() {
		bool unique = false;

		List<PropertyClassNew> proper = remote.inventoryControl.GetSetProperties();
		if (proper != null && proper.Count > 0) {
			foreach (PropertyClassNew newProperty in proper) {
                if (newProperty.execMode == eExecMode.onPlayer) {
                    if (newProperty.modType == ePropModType.translate) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            for (int j = 0; j < component.Length; j++) {
                                if (newProperty.totalComponent[i] == component[j].type) {
                                    if (newProperty.totalComponent[i] == eCompType.inventoryGrow) {
                                        if (newProperty.value == 1) {
                                            if (remote.inventoryControl.bagNumberMax == 2) {
                                                remote.inventoryControl.DropBagToFloor(1);
                                            } else {
                                                remote.inventoryControl.DropBagToFloor(2);
                                            }
                                        }
                                        if (newProperty.value == 2) {
                                            remote.inventoryControl.DropBagToFloor(1);
                                            remote.inventoryControl.DropBagToFloor(2);
                                        }
                                        component[j].value -= newProperty.value;
                                    } else if (newProperty.totalComponent[i] == eCompType.statStrength || newProperty.totalComponent[i] == eCompType.statDexterity || newProperty.totalComponent[i] == eCompType.statVitality) {
                                        component[j].value -= newProperty.value;
										unique = true;
                                    } else if (newProperty.totalComponent[i] == eCompType.skillTree1 || newProperty.totalComponent[i] == eCompType.skillTree2 || newProperty.totalComponent[i] == eCompType.skillTree3) {
										if (remote.skillTreeControl.GetSkillLevelByName("Portare") > 0) {
											remote.inventoryControl.DropBagToFloor(2);
										}
										remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
										component[j].value -= newProperty.value;

	                                    remote.skillTreeControl.allSkillsAdd[0] = (int) getComp(component, eCompType.skillTree1);
	                                    remote.skillTreeControl.allSkillsAdd[1] = (int) getComp(component, eCompType.skillTree2);
	                                    remote.skillTreeControl.allSkillsAdd[2] = (int) getComp(component, eCompType.skillTree3);
	                                    remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    } else if (
                                        newProperty.totalComponent[i] == eCompType.s_assault || 
                                        newProperty.totalComponent[i] == eCompType.s_bash || 
                                        newProperty.totalComponent[i] == eCompType.s_firearrow || 
                                        newProperty.totalComponent[i] == eCompType.s_iceBolt || 
                                        newProperty.totalComponent[i] == eCompType.s_multishot || 
                                        newProperty.totalComponent[i] == eCompType.s_poisonarrow ||
                                        newProperty.totalComponent[i] == eCompType.s_sweep ||
                                        newProperty.totalComponent[i] == eCompType.s_wildblow
                                        ) {
                                            ePlayerSkillType activeSkill = ePlayerSkillType.defaultRanged;
                                            switch (newProperty.totalComponent[i]) {
                                                case eCompType.s_assault : activeSkill = ePlayerSkillType.assault; break;
                                                case eCompType.s_bash : activeSkill = ePlayerSkillType.bash; break;
                                                case eCompType.s_firearrow : activeSkill = ePlayerSkillType.fireArrow; break;
                                                case eCompType.s_iceBolt : activeSkill = ePlayerSkillType.iceBolt; break;
                                                case eCompType.s_multishot : activeSkill = ePlayerSkillType.multishot; break;
                                                case eCompType.s_poisonarrow : activeSkill = ePlayerSkillType.poisonArrow; break;
                                                case eCompType.s_sweep : activeSkill = ePlayerSkillType.sweep; break;
                                                case eCompType.s_wildblow : activeSkill = ePlayerSkillType.wildBlow; break;
                                            }
                                            if (remote.skillTreeControl.GetSkillLevelByAttackType(activeSkill) == newProperty.value) {
                                                remote.skillTreeControl.RemoveEquipedSkill(activeSkill);
                                            }
                                            component[j].value -= newProperty.value;
                                    } else {
                                        component[j].value -= newProperty.value;
                                    }
                                    break;
                                }
                            }
                        }
                    } else if (newProperty.modType == ePropModType.assign) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            setComp(component, newProperty.totalComponent[i], 0);
                        }
                    }
                }
			}
		}
		return (unique);
	}

	/// <summary>
	/// Reapplies the listed set properties, mirroring the translate and assign handling of AddItem
	/// without bag or skill removal.
	/// </summary>
	bool AddSetProperties() {
		bool unique = false;
		List<PropertyClassNew> proper = remote.inventoryControl.GetSetProperties();
		if (proper != null && proper.Count > 0) {
			foreach (PropertyClassNew newProperty in proper) {
                if (newProperty.execMode == eExecMode.onPlayer) {
                    if (newProperty.modType == ePropModType.translate) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            for (int j = 0; j < component.Length; j++) {
                                if (newProperty.totalComponent[i] == component[j].type) {
                                    if (newProperty.totalComponent[i] == eCompType.statStrength || newProperty.totalComponent[i] == eCompType.statDexterity || newProperty.totalComponent[i] == eCompType.statVitality) {
                                        component[j].value += newProperty.value;
                                        unique = true;
                                    } else if (newProperty.totalComponent[i] == eCompType.skillTree1 || newProperty.totalComponent[i] == eCompType.skillTree2 || newProperty.totalComponent[i] == eCompType.skillTree3) {
										remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
										component[j].value += newProperty.value;

	                                    remote.skillTreeControl.allSkillsAdd[0] = (int) getComp(component, eCompType.skillTree1);
	                                    remote.skillTreeControl.allSkillsAdd[1] = (int) getComp(component, eCompType.skillTree2);
	                                    remote.skillTreeControl.allSkillsAdd[2] = (int) getComp(component, eCompType.skillTree3);
	                                    remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    } else {
                                        component[j].value += newProperty.value;
									}
                                    break;
                                }
                            }
                        }
                    } else if (newProperty.modType == ePropModType.assign) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            setComp(component, newProperty.totalComponent[i], newProperty.value);
                        }
                    }
                }
			}
		}
		return (unique);
	}

    /// <summary>
    /// killEquip clears all three melee pivots for any melee type, so at most one holds a model and
    /// showing all three in hand is enough. Animator attackMode values used in this class: 0 fist,
    /// 1 one-hand, 2 two-hand, 3 spear, 4 ranged, 5 holstered, 6 wild blow.
    /// </summary>
    void activateHandMelee() {
		for (int i = 0; i < 3; i++) {
	        handWeapon[i].SetActive(true);
	        holsterWeapon[i].SetActive(false);
		}
        handWeapon[(int) eEquipType.bow].SetActive(false);
        holsterWeapon[(int) eEquipType.bow].SetActive(true);
        if (!attEquip[(int) eAttackMode.melee].twoHand) {
            handShield.SetActive(true);
            holsterShield.SetActive(false);
            animator.SetFloat("attackMode",1); // ONE HAND
        } else {
            if (attEquip[(int) eAttackMode.melee].weaponType == eWeaponType.spear) {
                animator.SetFloat("attackMode",3); // SPEAR
            } else {
                animator.SetFloat("attackMode",2); // TWO HAND
            }
            handShield.SetActive(false);
            holsterShield.SetActive(true);
        }
    }

	/// <summary>
	/// Moves all four weapons and the shield to their holster pivots.
	/// </summary>
	public void HolsterAllEquip() {
		for (int i = 0; i < 4; i++) {
	        handWeapon[i].SetActive(false);
	        holsterWeapon[i].SetActive(true);
		}
		handShield.SetActive(false);
		holsterShield.SetActive(true);
	}
    
    void activateHandRanged() {
		for (int i = 0; i < 3; i++) {
	        handWeapon[i].SetActive(false);
	        holsterWeapon[i].SetActive(true);
		}
        handWeapon[(int) eEquipType.bow].SetActive(true);
        holsterWeapon[(int) eEquipType.bow].SetActive(false);
        handShield.SetActive(false);
        holsterShield.SetActive(true);
        animator.SetFloat("attackMode",4);
    }

    /// <summary>
    /// Instantiates the model twice, once under the hand pivot and once under the holster pivot, so
    /// switching poses only toggles pivots. A helmet gets one copy. Copies are scaled by 1.2 and
    /// renamed. A null model only logs.
    /// </summary>
    void addEquip(eEquipType type, GameObject newItem) {
        if (newItem == null) {
			Debug.Log("Item: no GameObject found for " + type.ToString());
			return;
        }

		GameObject handWeap = null;
		GameObject holsterWeap = null;


        switch (type) {

            case eEquipType.oneHand:
            case eEquipType.twoHand:
            case eEquipType.spear:
				handWeap = Instantiate(newItem, handWeapon[(int) type].transform.position, handWeapon[(int) type].transform.rotation);
				handWeap.transform.parent = handWeapon[(int) type].transform;
				holsterWeap = Instantiate(newItem, holsterWeapon[(int) type].transform.position, holsterWeapon[(int) type].transform.rotation);
				holsterWeap.transform.parent = holsterWeapon[(int) type].transform;

                break;

            case eEquipType.bow:
				handWeap = Instantiate(newItem, handWeapon[(int) type].transform.position, handWeapon[(int) type].transform.rotation);
				handWeap.transform.parent = handWeapon[(int) type].transform;
				holsterWeap = Instantiate(newItem, holsterWeapon[(int) type].transform.position, holsterWeapon[(int) type].transform.rotation);
				holsterWeap.transform.parent = holsterWeapon[(int) type].transform;
                break;

            case eEquipType.shield:
				handWeap = Instantiate(newItem, handShield.transform.position, handShield.transform.rotation);
				handWeap.transform.parent = handShield.transform;
				holsterWeap = Instantiate(newItem, holsterShield.transform.position, holsterShield.transform.rotation);
				holsterWeap.transform.parent = holsterShield.transform;
                break;

            case eEquipType.helmet:
				handWeap = Instantiate(newItem, helmet.transform.position, helmet.transform.rotation);
				handWeap.transform.parent = helmet.transform;
                break;
        }

		if (handWeap != null) {
			handWeap.transform.localScale *= 1.2f;
			handWeap.name = "equip." + newItem.name;
		}

		if (holsterWeap != null) {
        	holsterWeap.transform.localScale *= 1.2f;
			holsterWeap.name = "holster." + newItem.name;
        }
    }

	/// <summary>
	/// Destroys the models under the pivots of a slot; any melee type clears all three melee
	/// pivots.
	/// </summary>
	void killEquip(eEquipType type) {
        switch (type) {

            case eEquipType.oneHand:
            case eEquipType.twoHand:
            case eEquipType.spear:
				for (int i = 0; i < 3; i++) {
					foreach (Transform child in handWeapon[i].transform) {
					    Destroy(child.gameObject);
					}
					
					foreach (Transform child in holsterWeapon[i].transform) {
					    Destroy(child.gameObject);
					}
				}
                break;

            case eEquipType.bow:
				foreach (Transform child in handWeapon[(int) eEquipType.bow].transform) {
				    Destroy(child.gameObject);
				}
				
				foreach (Transform child in holsterWeapon[(int) eEquipType.bow].transform) {
				    Destroy(child.gameObject);
				}
                break;

            case eEquipType.shield:
				foreach (Transform child in handShield.transform) {
				    Destroy(child.gameObject);
				}
				
				foreach (Transform child in holsterShield.transform) {
				    Destroy(child.gameObject);
				}
                break;

            case eEquipType.helmet:
				foreach (Transform child in helmet.transform) {
				    Destroy(child.gameObject);
				}
                break;
        }
    }

    /// <summary>
    /// Undoes an item: weapon values fall back to fist range and speed, and the hand pose switches
    /// to whatever weapon remains. The flask's current fill is written back to the item. Set
    /// bonuses are rebuilt and the item's properties are reversed.
    /// </summary>
    public void RemoveItem(ItemClass removedItem, bool statsCheck = true) {
		bool unique = false;
        switch (removedItem.type) {
            #region meleeRanged
            case eItemType.melee:
            case eItemType.ranged:

				int setType = (int) eAttackMode.melee;
				if (removedItem.type == eItemType.ranged) {
					setType = (int) eAttackMode.ranged;
				}
				attEquip[setType].weapon = false;
				attEquip[setType].damMax = 0;
				attEquip[setType].damMin = 0;
				attEquip[setType].strDamBonus = 0;
				attEquip[setType].dexDamBonus = 0;
				attEquip[setType].damFire = 0;
				attEquip[setType].damPoison = 0;
				attEquip[setType].chanceBleeding = 0;
				attEquip[setType].knockBack = 0;
				attEquip[setType].lifeDrain = 0;
				attEquip[setType].range = init.attackRangeFist;
				attEquip[setType].speed = init.attackSpeedFist;

                if (removedItem.type == eItemType.melee) {
                    AI.meleeRange = init.attackRangeFist;
                    if (removedItem.twoHand) {
						if (removedItem.wType == eWeaponType.spear) {
							killEquip(eEquipType.spear);
						} else {
							killEquip(eEquipType.twoHand);
						}
					} else {
						killEquip(eEquipType.oneHand);
					}
                    if (attEquip[(int) eAttackMode.ranged].weapon) {
                        activateHandRanged();
                    } else {
                        AI.attackRange = init.attackRangeFist;
                        animator.SetFloat("attackMode",0);
                    }

                } else if (removedItem.type == eItemType.ranged) {
                    killEquip(eEquipType.bow);
                    if (attEquip[(int) eAttackMode.melee].weapon) {
                        AI.attackRange = AI.meleeRange;
                        if (attEquip[(int) eAttackMode.melee].twoHand) {
                            activateHandMelee();
                        } else {
                            activateHandMelee();
                        }
                    } else {
                        AI.attackRange = init.attackRangeFist;
                        animator.SetFloat("attackMode",0);
                    }
                }
                break;
			#endregion

			case eItemType.armor:
                defEquip.rating -= removedItem.defense;
				foreach (GameObject arm in armorSlot) {
					arm.SetActive(false);
				}
                break;

            case eItemType.helm:
                defEquip.rating -= removedItem.defense;
                killEquip(eEquipType.helmet);
                break;

            case eItemType.gloves:
            case eItemType.boots:
                defEquip.rating -= removedItem.defense;
                break;

            case eItemType.shield:
                killEquip(eEquipType.shield);
                defEquip.rating -= removedItem.defense;
				defEquip.blockChance -= removedItem.blockChance;
				defEquip.blockDelay -= removedItem.blockRate;
				AI.hasShield = false;
                break;

            case eItemType.potion:
                potion.equiped = false;
 				potion.lifeMax = 1f;
				// The flask level is stored on the item before the hero's flask is emptied, so
				// re-equipping restores it.
				potion.lifeReg = 0f;
                removedItem.potionLife = potion.life;
                potion.life = 0f;
				goFlaskFx.SetActive(false);
				goFlaskBg.SetActive(false);
                break;
        }
        // Set bonuses are removed in full, the item leaves the set, then the remaining set's
        // bonuses are applied again.
        if (removedItem.setData != null) {
            if (RemoveSetProperties()) {
                unique = true;
            }
            remote.inventoryControl.RemoveSetItem(removedItem);
            if (AddSetProperties()) {
                unique = true;
            }
        }

        if (removedItem.property != null && removedItem.property.Count > 0) {
            foreach (PropertyClassNew newProperty in removedItem.property) {

                if (newProperty.execMode == eExecMode.onPlayer) {
                    if (newProperty.modType == ePropModType.translate) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            for (int j = 0; j < component.Length; j++) {
                                if (newProperty.totalComponent[i] == component[j].type) {
                                    if (newProperty.totalComponent[i] == eCompType.statStrength || newProperty.totalComponent[i] == eCompType.statDexterity || newProperty.totalComponent[i] == eCompType.statVitality) {
                                        unique = true;
                                        component[j].value -= newProperty.value;
                                    } else if (newProperty.totalComponent[i] == eCompType.inventoryGrow) {
                                        if (newProperty.value == 1) {
                                            if (remote.inventoryControl.bagNumberMax == 2) {
                                                remote.inventoryControl.DropBagToFloor(1);
                                            } else {
                                                remote.inventoryControl.DropBagToFloor(2);
                                            }
                                        }
                                        if (newProperty.value == 2) {
                                            remote.inventoryControl.DropBagToFloor(1);
                                            remote.inventoryControl.DropBagToFloor(2);
                                        }
                                        component[j].value -= newProperty.value;
                                    } else if (newProperty.totalComponent[i] == eCompType.skillTree1 || newProperty.totalComponent[i] == eCompType.skillTree2 || newProperty.totalComponent[i] == eCompType.skillTree3) {
										if (remote.skillTreeControl.GetSkillLevelByName("Portare") > 0) {
											remote.inventoryControl.DropBagToFloor(2);
										}
										remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
										component[j].value -= newProperty.value;

	                                    remote.skillTreeControl.allSkillsAdd[0] = (int) getComp(component, eCompType.skillTree1);
	                                    remote.skillTreeControl.allSkillsAdd[1] = (int) getComp(component, eCompType.skillTree2);
	                                    remote.skillTreeControl.allSkillsAdd[2] = (int) getComp(component, eCompType.skillTree3);
	                                    remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    } else if (
                                        newProperty.totalComponent[i] == eCompType.s_assault || 
                                        newProperty.totalComponent[i] == eCompType.s_bash || 
                                        newProperty.totalComponent[i] == eCompType.s_firearrow || 
                                        newProperty.totalComponent[i] == eCompType.s_iceBolt || 
                                        newProperty.totalComponent[i] == eCompType.s_multishot || 
                                        newProperty.totalComponent[i] == eCompType.s_poisonarrow ||
                                        newProperty.totalComponent[i] == eCompType.s_sweep ||
                                        newProperty.totalComponent[i] == eCompType.s_wildblow 
                                        ) {
                                            ePlayerSkillType activeSkill = ePlayerSkillType.defaultRanged;
                                            switch (newProperty.totalComponent[i]) {
                                                case eCompType.s_assault : activeSkill = ePlayerSkillType.assault; break;
                                                case eCompType.s_bash : activeSkill = ePlayerSkillType.bash; break;
                                                case eCompType.s_firearrow : activeSkill = ePlayerSkillType.fireArrow; break;
                                                case eCompType.s_iceBolt : activeSkill = ePlayerSkillType.iceBolt; break;
                                                case eCompType.s_multishot : activeSkill = ePlayerSkillType.multishot; break;
                                                case eCompType.s_poisonarrow : activeSkill = ePlayerSkillType.poisonArrow; break;
                                                case eCompType.s_sweep : activeSkill = ePlayerSkillType.sweep; break;
                                                case eCompType.s_wildblow : activeSkill = ePlayerSkillType.wildBlow; break;
                                            }
                                            if (remote.skillTreeControl.GetSkillLevelByAttackType(activeSkill) == newProperty.value) {
                                                remote.skillTreeControl.RemoveEquipedSkill(activeSkill);
                                            }
                                            component[j].value -= newProperty.value;
                                    } else {
                                        component[j].value -= newProperty.value;
                                    }
                                    break;
                                }
                            }
                        }
                    } else if (newProperty.modType == ePropModType.assign) {
                        for (int i = 0; i < newProperty.totalComponent.Count; i++) {
                            setComp(component, newProperty.totalComponent[i], 0);
                        }
                    }
                }
            }
        }

		if (remote.gameControl.dungeon.type == eLevelType.hub) {
			animator.SetFloat("attackMode", 5);
			HolsterAllEquip();
		}

        UpdateStats();

		if (unique && statsCheck) {
			remote.inventoryControl.CheckEquipRequirements();
		}
    }

    /// <summary>
    /// Recomputes every derived stat from init, spent stat points, components, equipment and skill
    /// tree tier levels. str, dex and vit come first because life, damage, rating and defence use
    /// them. Call it after any change to components or equipment.
    /// </summary>
    public void UpdateStats() {

        int tier1lvl = remote.skillTreeControl.tier[0].lvl;
        int tier2lvl = remote.skillTreeControl.tier[1].lvl;
        int tier3lvl = remote.skillTreeControl.tier[2].lvl;

        str = init.str + statPoints.str + (int) getComp(component, eCompType.statStrength);
        dex = init.dex + statPoints.dex + (int) getComp(component, eCompType.statDexterity);
        vit = init.vit + statPoints.vit + (int) getComp(component, eCompType.statVitality);
        
		// Example: base 50, level 5 at 10 per level, 10 extra vitality at 2 per point gives 110;
		// lifeProc 10 gives 121; then flat additions. The floor is 10.
		lifeMax = init.life + ((lvl - 1) * init.lifePerLevel + (vit - init.vit) * init.lifePerVit);
		lifeMax *= (getComp(component, eCompType.lifeProc) + 100f) / 100f;
		lifeMax += getComp(component, eCompType.lifeAdd) + tier1lvl * init.lifePerWarriorTier + tier2lvl * init.lifePerHunterTier + tier3lvl * init.lifePerExorcistTier;
        if (lifeMax < 10f) { lifeMax = 10f; }
		lifeReg = init.lifeReg + getComp(component, eCompType.lifeReg) + tier1lvl * init.lifeRegPerWarriorTier;
        if (lifeReg > init.lifeRegMax) { lifeReg = init.lifeRegMax; }

        dotInterval = init.dotInterval;

		// Walk speed changes by percent: base 4 with -40 gives 2.4, clamped to the init limits.
		// The animator receives speed / 4.
		movement.speed = init.walkSpeed + init.walkSpeed * (getComp(component, eCompType.walkSpeed) + tier2lvl*init.walkspeedPerHunterTier) / 100f;
        if (movement.speed > init.walkSpeedMax) {
            movement.speed = init.walkSpeedMax;
        } else if (movement.speed < init.walkSpeedMin) {
            movement.speed = init.walkSpeedMin;
        }
        animator.SetFloat("walkSpeed", movement.speed / 4f);

		findGoldProc = getComp(component, eCompType.findGold);
        if (findGoldProc > 100f) { findGoldProc = 100f; }
        remote.itemControl.findGold = findGoldProc / 100f;

		findMagicProc = getComp(component, eCompType.findMagic) + tier3lvl * init.findMagicPerExorcistTier + remote.gameControl.arcade.findMagicBonusOnDifficulty[(int) remote.gameControl.arcade.difficulty];
		remote.itemControl.findMagic = findMagicProc;

		AI.pierceChance = getComp(component, eCompType.pierceChance);
		AI.splinterCount = init.splinterCount + getComp(component, eCompType.splinterCount);
		AI.splinterDamage = init.splinterDamage + getComp(component, eCompType.splinterDamage);

        // Fist damage is 1 to 2 times (str * 0.75 + damage bonuses) percent: str 20 alone gives
        // 0.15 to 0.3.
        attack[(int) eAttackMode.fist].damMin = 1f;
        attack[(int) eAttackMode.fist].damMin *= (str*0.75f + getComp(component, eCompType.damageTotal) + getComp(component, eCompType.damageMelee)) / 100f;
		attack[(int) eAttackMode.fist].damMax = 2f;
		attack[(int) eAttackMode.fist].damMax *= (str*0.75f + getComp(component, eCompType.damageTotal) + getComp(component, eCompType.damageMelee)) / 100f;
		attack[(int) eAttackMode.fist].rating = init.attackRating + dex * init.dexBonAttRating;
        attack[(int) eAttackMode.fist].rating *= (getComp(component, eCompType.attackTotal) + 100f) / 100f;
		attack[(int) eAttackMode.fist].range = attEquip[(int) eAttackMode.fist].range;
        if (attEquip[(int) eAttackMode.fist].range == 0f) { attack[(int) eAttackMode.fist].range = 1f; }
        // Speed is a duration, so the floor named attackSpeedMeleeMax is the fastest allowed.
        attack[(int) eAttackMode.fist].speed = init.attackSpeedFist - init.attackSpeedFist * getComp(component, eCompType.aSpeedTotal) / 100f;
        if (attack[(int) eAttackMode.fist].speed < init.attackSpeedMeleeMax) { attack[(int) eAttackMode.fist].speed = init.attackSpeedMeleeMax; }

        attack[(int) eAttackMode.fist].lifeDrain = getComp(component, eCompType.lDrainTotal);
        attack[(int) eAttackMode.fist].damFire = 0f;
        attack[(int) eAttackMode.fist].chanceBleeding = 0f;
        attack[(int) eAttackMode.fist].damPoison = 0f;
        attack[(int) eAttackMode.fist].knockBack = getComp(component, eCompType.knBackTotal);
        if (attack[(int) eAttackMode.fist].knockBack > init.knockBackChanceMax) { attack[(int) eAttackMode.fist].knockBack = init.knockBackChanceMax; } 
        attack[(int) eAttackMode.fist].stunChance = getComp(component, eCompType.stunChTotal);
        if (attack[(int) eAttackMode.fist].stunChance > init.stunChanceMax) { attack[(int) eAttackMode.fist].stunChance = init.stunChanceMax; }
		attack[(int) eAttackMode.fist].chanceToCrit = 0f;
		attack[(int) eAttackMode.fist].critDamageMod = 1f;

		// The seven sums are damage, rating, speed, bleed, stun, crit chance and crit damage
		// modifiers. Weapon-type and two-hand bonuses are added to them below.
		float attAllModifier = getComp(component, eCompType.damageTotal) + getComp(component, eCompType.damageMelee) + tier1lvl * init.damMeleePerWarriorTier;
		float attAllModifier2 = getComp(component, eCompType.attackTotal) + getComp(component, eCompType.attackMelee);
		float attAllModifier3 = getComp(component, eCompType.aSpeedTotal) + getComp(component, eCompType.aSpeedMelee);
		float attAllModifier4 = getComp(component, eCompType.bleedTotal) + getComp(component, eCompType.bleedMelee);
		float attAllModifier5 = getComp(component, eCompType.stunChTotal) + getComp(component, eCompType.stunChMelee);
		float attAllModifier6 = getComp(component, eCompType.critChTotal) + getComp(component, eCompType.critChMelee);
		float attAllModifier7 = getComp(component, eCompType.critDmTotal) + getComp(component, eCompType.critDmMelee);
		switch (attEquip[(int) eAttackMode.melee].weaponType) {
			case eWeaponType.axe:
				attAllModifier += getComp(component, eCompType.damageAxe);
				attAllModifier2 += getComp(component, eCompType.attackAxe);
				attAllModifier3 += getComp(component, eCompType.aSpeedAxe);
				attAllModifier4 += getComp(component, eCompType.bleedAxe);
				attAllModifier5 += getComp(component, eCompType.stunChAxe);
				attAllModifier6 += getComp(component, eCompType.critChAxe);
				attAllModifier7 += getComp(component, eCompType.critDmAxe);
				break;

			case eWeaponType.mace:
				attAllModifier += getComp(component, eCompType.damageMace);
				attAllModifier2 += getComp(component, eCompType.attackMace);
				attAllModifier3 += getComp(component, eCompType.aSpeedMace);
				attAllModifier4 += getComp(component, eCompType.bleedMace);
				attAllModifier5 += getComp(component, eCompType.stunChMace);
				attAllModifier6 += getComp(component, eCompType.critChMace);
				attAllModifier7 += getComp(component, eCompType.critDmMace);
				break;

			case eWeaponType.sword:
				attAllModifier += getComp(component, eCompType.damageSword);
				attAllModifier2 += getComp(component, eCompType.attackSword);
				attAllModifier3 += getComp(component, eCompType.aSpeedSword);
				attAllModifier4 += getComp(component, eCompType.bleedSword);
				attAllModifier5 += getComp(component, eCompType.stunChSword);
				attAllModifier6 += getComp(component, eCompType.critChSword);
				attAllModifier7 += getComp(component, eCompType.critDmSword);
				break;

			case eWeaponType.spear:
				attAllModifier += getComp(component, eCompType.damageSpear);
				attAllModifier2 += getComp(component, eCompType.attackSpear);
				attAllModifier3 += getComp(component, eCompType.aSpeedSpear) + tier2lvl * init.attackSpeedSpearPerHunterTier;
				attAllModifier4 += getComp(component, eCompType.bleedSpear);
				attAllModifier5 += getComp(component, eCompType.stunChSpear);
				attAllModifier6 += getComp(component, eCompType.critChSpear);
				attAllModifier7 += getComp(component, eCompType.critDmSpear);
				break;
		}
		if (attEquip[(int) eAttackMode.melee].twoHand) {
			attAllModifier += getComp(component, eCompType.damage2Hand);
			attAllModifier2 += getComp(component, eCompType.attack2Hand);
			attAllModifier3 += getComp(component, eCompType.aSpeed2Hand) + tier1lvl * init.attackSpeed2handPerWarriorTier;
			attAllModifier4 += getComp(component, eCompType.bleed2Hand);
			attAllModifier5 += getComp(component, eCompType.stunCh2Hand);
			attAllModifier6 += getComp(component, eCompType.critCh2Hand);
			attAllModifier7 += getComp(component, eCompType.critDm2Hand);
			
		}

		// Per-point stat damage bonuses add percent: strDamBonus 0.5 with str 40 gives 20 percent.
		attAllModifier += attEquip[(int) eAttackMode.melee].strDamBonus * str + attEquip[(int) eAttackMode.melee].dexDamBonus * dex;

		// The equipped range is scaled by the summed percent: 10 with +50 becomes 15.
		attack[(int) eAttackMode.melee].damMin = attEquip[(int) eAttackMode.melee].damMin;
		attack[(int) eAttackMode.melee].damMin *= (attAllModifier + 100f) / 100f;
		attack[(int) eAttackMode.melee].damMax = attEquip[(int) eAttackMode.melee].damMax;
		attack[(int) eAttackMode.melee].damMax *= (attAllModifier + 100f) / 100f;
		attack[(int) eAttackMode.melee].rating = init.attackRating + dex * init.dexBonAttRating;
		attack[(int) eAttackMode.melee].rating *= (attAllModifier2 + 100f) / 100f;

        // Attack speed percent shortens the duration: 1.2 seconds with 25 percent becomes 0.9.
        attack[(int) eAttackMode.melee].speed = attEquip[(int) eAttackMode.melee].speed;
        attack[(int) eAttackMode.melee].speed -= attack[(int) eAttackMode.melee].speed * attAllModifier3 / 100f;
        if (attack[(int) eAttackMode.melee].speed < init.attackSpeedMeleeMax) { attack[(int) eAttackMode.melee].speed = init.attackSpeedMeleeMax; }

		attack[(int) eAttackMode.melee].chanceBleeding = attEquip[(int) eAttackMode.melee].chanceBleeding;
        attack[(int) eAttackMode.melee].chanceBleeding += attAllModifier4;
        attack[(int) eAttackMode.melee].stunChance =  attAllModifier5;
        if (attack[(int) eAttackMode.melee].stunChance > init.stunChanceMax) { attack[(int) eAttackMode.melee].stunChance = init.stunChanceMax; }

		attack[(int) eAttackMode.melee].chanceToCrit = init.chanceToCritMelee + attAllModifier6;
        if (attack[(int) eAttackMode.melee].chanceToCrit > init.chanceToCritMeleeMax) { attack[(int) eAttackMode.melee].chanceToCrit = init.chanceToCritMeleeMax; }
        attack[(int) eAttackMode.melee].critDamageMod = init.critDamageMelee + attAllModifier7;

		attack[(int) eAttackMode.melee].range = attEquip[(int) eAttackMode.melee].range;
        attack[(int) eAttackMode.melee].lifeDrain = getComp(component, eCompType.lDrainTotal) + getComp(component, eCompType.lDrainMelee);
        attack[(int) eAttackMode.melee].damFire = attEquip[(int) eAttackMode.melee].damFire * (getComp(component, eCompType.fireTotal) + getComp(component, eCompType.fireMelee) + 100f) / 100f;
        attack[(int) eAttackMode.melee].damIce = attEquip[(int) eAttackMode.melee].damIce * (getComp(component, eCompType.iceTotal) + getComp(component, eCompType.iceMelee) + 100f) / 100f;
        attack[(int) eAttackMode.melee].damPoison = attEquip[(int) eAttackMode.melee].damPoison * (getComp(component, eCompType.poisonTotal) + getComp(component, eCompType.poisonMelee) + 100f) / 100f;
        attack[(int) eAttackMode.melee].knockBack = getComp(component, eCompType.knBackTotal) + getComp(component, eCompType.knBackMelee);
        if (attack[(int) eAttackMode.melee].knockBack > init.knockBackChanceMax) { attack[(int) eAttackMode.melee].knockBack = init.knockBackChanceMax; } 
        attack[(int) eAttackMode.melee].splinterChance = getComp(component, eCompType.splinterChanceMelee);
        if (attack[(int) eAttackMode.melee].splinterChance > init.splinterChanceMax) { attack[(int) eAttackMode.melee].splinterChance = init.splinterChanceMax; }

		attAllModifier = getComp(component, eCompType.damageTotal) + getComp(component, eCompType.damageRanged) + tier2lvl * init.damRangedPerHunterTier;
		attAllModifier2 = getComp(component, eCompType.attackTotal) + getComp(component, eCompType.attackRanged);
		attAllModifier3 = getComp(component, eCompType.aSpeedTotal) + getComp(component, eCompType.aSpeedRanged);
		attAllModifier4 = getComp(component, eCompType.bleedTotal) + getComp(component, eCompType.bleedRanged);
		attAllModifier5 = getComp(component, eCompType.stunChTotal) + getComp(component, eCompType.stunChRanged);
		attAllModifier6 = getComp(component, eCompType.critChTotal) + getComp(component, eCompType.critChRanged);
		attAllModifier7 = getComp(component, eCompType.critDmTotal) + getComp(component, eCompType.critDmRanged);

		// Any ranged weapon type other than bow uses the Xbow components.
		if (attEquip[(int) eAttackMode.ranged].weaponType == eWeaponType.bow) {
			attAllModifier += getComp(component, eCompType.damageBow);
			attAllModifier2 += getComp(component, eCompType.attackBow);
			attAllModifier3 += getComp(component, eCompType.aSpeedBow);
			attAllModifier4 += getComp(component, eCompType.bleedBow);
			attAllModifier5 += getComp(component, eCompType.stunChBow);
			attAllModifier6 += getComp(component, eCompType.critChBow);
			attAllModifier7 += getComp(component, eCompType.critDmBow);
		} else {
			attAllModifier += getComp(component, eCompType.damageXbow);
			attAllModifier2 += getComp(component, eCompType.attackXbow);
			attAllModifier3 += getComp(component, eCompType.aSpeedXbow);
			attAllModifier4 += getComp(component, eCompType.bleedXbow);
			attAllModifier5 += getComp(component, eCompType.stunChXbow);
			attAllModifier6 += getComp(component, eCompType.critChXbow);
			attAllModifier7 += getComp(component, eCompType.critDmXbow);
		}

		attAllModifier += attEquip[(int) eAttackMode.ranged].strDamBonus * str + attEquip[(int) eAttackMode.ranged].dexDamBonus * dex;

		attack[(int) eAttackMode.ranged].damMin = attEquip[(int) eAttackMode.ranged].damMin;
		attack[(int) eAttackMode.ranged].damMin *= (attAllModifier + 100f) / 100f;
		attack[(int) eAttackMode.ranged].damMax = attEquip[(int) eAttackMode.ranged].damMax;
		attack[(int) eAttackMode.ranged].damMax *= (attAllModifier + 100f) / 100f;
		attack[(int) eAttackMode.ranged].rating = init.attackRating + dex * init.dexBonAttRating;
		attack[(int) eAttackMode.ranged].rating *= (attAllModifier2 + 100f) / 100f;

		attack[(int) eAttackMode.ranged].range = attEquip[(int) eAttackMode.ranged].range;
        attack[(int) eAttackMode.ranged].speed = attEquip[(int) eAttackMode.ranged].speed;
        attack[(int) eAttackMode.ranged].speed -= attack[(int) eAttackMode.ranged].speed * attAllModifier3 / 100f;
        if (attack[(int) eAttackMode.ranged].speed < init.attackSpeedRangedMax) { attack[(int) eAttackMode.ranged].speed = init.attackSpeedRangedMax; }

		attack[(int) eAttackMode.ranged].chanceBleeding = attEquip[(int) eAttackMode.ranged].chanceBleeding;
        attack[(int) eAttackMode.ranged].chanceBleeding += attAllModifier4;
        attack[(int) eAttackMode.ranged].lifeDrain = getComp(component, eCompType.lDrainTotal) + getComp(component, eCompType.lDrainRanged);
        attack[(int) eAttackMode.ranged].damFire = attEquip[(int) eAttackMode.ranged].damFire * (getComp(component, eCompType.fireTotal) + getComp(component, eCompType.fireRanged) + 100f) / 100f;
        attack[(int) eAttackMode.ranged].damIce = attEquip[(int) eAttackMode.ranged].damIce * (getComp(component, eCompType.iceTotal) + getComp(component, eCompType.iceRanged) + 100f) / 100f;
        attack[(int) eAttackMode.ranged].damPoison = attEquip[(int) eAttackMode.ranged].damPoison * (getComp(component, eCompType.poisonTotal) + getComp(component, eCompType.poisonRanged) + 100f) / 100f;
        attack[(int) eAttackMode.ranged].knockBack = getComp(component, eCompType.knBackTotal) + getComp(component, eCompType.knBackRanged);
        if (attack[(int) eAttackMode.ranged].knockBack > init.knockBackChanceMax) { attack[(int) eAttackMode.ranged].knockBack = init.knockBackChanceMax; } 
        attack[(int) eAttackMode.ranged].stunChance = attAllModifier5;
        if (attack[(int) eAttackMode.ranged].stunChance > init.stunChanceMax) { attack[(int) eAttackMode.ranged].stunChance = init.stunChanceMax; }
		attack[(int) eAttackMode.ranged].chanceToCrit = init.chanceToCritRanged + attAllModifier6;
        if (attack[(int) eAttackMode.ranged].chanceToCrit > init.chanceToCritRangedMax) { attack[(int) eAttackMode.ranged].chanceToCrit = init.chanceToCritRangedMax; }
        attack[(int) eAttackMode.ranged].critDamageMod = init.critDamageRanged + attAllModifier7;
        attack[(int) eAttackMode.ranged].splinterChance = getComp(component, eCompType.splinterChanceRanged);
        if (attack[(int) eAttackMode.ranged].splinterChance > init.splinterChanceMax) { attack[(int) eAttackMode.ranged].splinterChance = init.splinterChanceMax; }

        // Defence is dex * dexBonDefRating plus equipment, scaled by the defence percent, plus a
        // flat bonus per warrior tier level.
        defense.rating = dex * init.dexBonDefRating + defEquip.rating;
        defense.rating *= (getComp(component, eCompType.defense) + 100f) / 100f;
		defense.rating += tier1lvl * init.defenseRatingPerWarriorTier;
        defense.blockChance = defEquip.blockChance + getComp(component, eCompType.blockChance);
        if (defense.blockChance > init.blockChanceMax) { defense.blockChance = init.blockChanceMax; }
        defense.blockDelay = defEquip.blockDelay - defEquip.blockDelay * getComp(component, eCompType.blockRate) / 100f;
        if (defense.blockDelay < 0.1f) { defense.blockDelay = 0.1f; }

        // One hitRecovery value both shortens the stun and lengthens the delay before the next
        // stun.
        defense.hitRecoveryDuration = init.hitRecoveryDuration - init.hitRecoveryDuration * getComp(component, eCompType.hitRecovery) / 100f;
        defense.hitRecoveryDelay = init.hitRecoveryDelay + init.hitRecoveryDelay * getComp(component, eCompType.hitRecovery) / 100f;

        defense.damReflectTotal = getComp(component, eCompType.tarDamRefTotal);
        defense.damReflectMelee = getComp(component, eCompType.tarDamRefMelee);
        defense.damReflectRanged = getComp(component, eCompType.tarDamRefRanged);

        defense.damDecTotal = getComp(component, eCompType.tarDamDecTotal);
        defense.damDecMelee = getComp(component, eCompType.tarDamDecMelee);
        defense.damDecRanged = getComp(component, eCompType.tarDamDecRanged);

        float spearAttDec = 0f;
        if (attEquip[(int) eAttackMode.melee].weaponType == eWeaponType.spear) {
            spearAttDec += getComp(component, eCompType.spearAttDecMelee);
        }
		defense.attackRateDecTotal = getComp(component, eCompType.tarAttDecTotal);
		defense.attackRateDecMelee = getComp(component, eCompType.tarAttDecMelee) + spearAttDec;
		defense.attackRateDecRanged = getComp(component, eCompType.tarAttDecRanged);

		defense.targetDefenseDecTotal = getComp(component, eCompType.tarDefDecTotal);
		defense.targetDefenseDecMelee = getComp(component, eCompType.tarDefDecMelee);
		defense.targetDefenseDecRanged = getComp(component, eCompType.tarDefDecRanged);

        // Each resistance is base plus component plus the difficulty's value from
        // init.resistMalusOnDiff, capped above but not below.
        resistFire = (int) (init.resistFire + getComp(component, eCompType.resistFire) + init.resistMalusOnDiff[(int) remote.gameControl.arcade.difficulty]);
        if (resistFire > init.resistFireMax) { resistFire = (int) init.resistFireMax; }
        resistIce = (int) (init.resistIce + getComp(component, eCompType.resistIce) + init.resistMalusOnDiff[(int) remote.gameControl.arcade.difficulty]);
        if (resistIce > init.resistIceMax) { resistIce = (int) init.resistIceMax; }
        poisonCure = (int) (init.resistPoison + getComp(component, eCompType.poisonCure) + init.resistMalusOnDiff[(int) remote.gameControl.arcade.difficulty]);
        if (poisonCure > init.resistPoisonMax) { poisonCure = (int) init.resistPoisonMax; }

        // Skill tree additions are pushed to the skill tree GUI, which reads them from there.
        remote.skillTreeControl.allSkillsAdd[0] = (int) getComp(component, eCompType.skillTree1);
        remote.skillTreeControl.allSkillsAdd[1] = (int) getComp(component, eCompType.skillTree2);
        remote.skillTreeControl.allSkillsAdd[2] = (int) getComp(component, eCompType.skillTree3);
        remote.skillTreeControl.skillAddMultishot = (int) getComp(component, eCompType.s_multishot);
        remote.skillTreeControl.skillAddPoisonArrow = (int) getComp(component, eCompType.s_poisonarrow);
        remote.skillTreeControl.skillAddFireArrow = (int) getComp(component, eCompType.s_firearrow);
        remote.skillTreeControl.skillAddIceBolt = (int) getComp(component, eCompType.s_iceBolt);
        remote.skillTreeControl.skillAddAssault = (int) getComp(component, eCompType.s_assault);
        remote.skillTreeControl.skillAddBash = (int) getComp(component, eCompType.s_bash);
        remote.skillTreeControl.skillAddSweep = (int) getComp(component, eCompType.s_sweep);
        remote.skillTreeControl.skillAddWildblow = (int) getComp(component, eCompType.s_wildblow);

        // The cooldown percent is capped and turned into a multiplier: 20 gives 0.8. It also
        // shortens the identify cooldown down to its minimum.
        float cool = getComp(component, eCompType.cooldownMultiplier);
        if (cool > init.cooldownSkillMax) {
            cool = init.cooldownSkillMax;
        }
        if (cool > 0f) {
            remote.skillTreeControl.cooldownMulti = 1f - cool / 100f;
        } else {
            remote.skillTreeControl.cooldownMulti = 1f;
        }

        cooldownIdentify = init.cooldownIdentify - getComp(component, eCompType.identify) - tier3lvl * init.cooldownIdentifyPerExorcistTier;
        cooldownIdentify *= 1f - cool / 100f;
        if (cooldownIdentify < init.cooldownIdentifyMin) {
            cooldownIdentify = init.cooldownIdentifyMin;
        }
        // Barter percent lowers prices: 20 gives 0.8, clamped to 0.5..1.
        barter = 1f - getComp(component, eCompType.barter) / 100f;
        if (barter < 0.5f) {
            barter = 0.5f;
        } else if (barter > 1f) {
			barter = 1f;
		}

    }
    #endregion

    #endregion

    #region player initialize
    /// <summary>
    /// Sets up the hero. The order matters: controller references first; then the component, sound
    /// and attack arrays and the path, which later calls use; then lvl before exp and UpdateStats;
    /// and UpdateStats before life is filled to lifeMax. startLvl of 0 or less uses init.lvl.
    /// </summary>
    public void Initialize(int startLvl) {
		remote.stats = InstanceFinder.Find<playerStats>();
		remote.gameControl = InstanceFinder.Find<Game_Control>();
		remote.missControl = InstanceFinder.Find<missileControl>();
		remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		remote.spawnControl = InstanceFinder.Find<Spawn_Control>();
        remote.triggerControl = InstanceFinder.Find<Trigger_Manager>();
        remote.questControl = InstanceFinder.Find<Quest_Manager>();
		remote.itemControl = InstanceFinder.Find<item_control>();
		remote.skillTreeControl = InstanceFinder.Find<GUI_Skilltree>();
		remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		remote.merchantControl = InstanceFinder.Find<GUI_merchant>();
		remote.lootControl = InstanceFinder.Find<floorLoot>();
        remote.targetControl = InstanceFinder.Find<GUI_target>();
        remote.inputControl = InstanceFinder.Find<Input_Control>();
        remote.minimapControl= InstanceFinder.Find<MinimapControl>();
        remote.skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
        remote.shopControl = InstanceFinder.Find<GUI_shop>();

        // The animator controller is loaded from Resources at runtime and replaces whatever the
        // Animator held.
        UnityEngine.RuntimeAnimatorController heroControler = Resources.Load<UnityEngine.RuntimeAnimatorController>("controller/hero_Controler");
        animator = GetComponent<Animator>();
        animator.runtimeAnimatorController = heroControler;

		meshWildBlow.SetActive(false);

        lifeMat = GameObject.Find("lifeBarFX").GetComponent<Renderer>().material;
        xpBarMaterial = GameObject.Find("xpBar_fx").GetComponent<Renderer>().material;
        flaskFxMaterial = GameObject.Find("flask_fx").GetComponent<Renderer>().material;
		goFlaskFx = GameObject.Find("flask_fx");
		goFlaskBg = GameObject.Find("flask_bg");
        potion.lifeMax = 1f;
		potion.autoRefill = init.autoRefillPotion;
        updatePotionBar();
		deathScreen = GameObject.Find("deathScreen").GetComponent<Renderer>(); 

    	#region Stats section

		// Builds one entry per eCompType value with type equal to its index, so getComp and
		// setComp find every type.
		component = new ComponentClass[System.Enum.GetNames(typeof(eCompType)).Length];
		for (int i = 0; i < System.Enum.GetNames(typeof(eCompType)).Length; i++){
			component[i] = new ComponentClass();
			component[i].type = (eCompType) i;
		}
        
    	#endregion -----

    	#region Audiosection

        // Adds one AudioSource per speaker type to the hero; the loop speaker repeats its clip.
        soundPlayer = new SoundPlayer[System.Enum.GetNames(typeof(ePlayerSpeakerType)).Length];
        for (int i = 0; i < System.Enum.GetNames(typeof(ePlayerSpeakerType)).Length; i++) {
        	soundPlayer[i].speakerType = (ePlayerSpeakerType) i;
            soundPlayer[i].speaker = gameObject.AddComponent<AudioSource>();
			remote.gameControl.SetupAudioSource(soundPlayer[i].speaker,eAudioMixerType.Action, false);
            if (soundPlayer[i].speakerType == ePlayerSpeakerType.loop) {
                soundPlayer[i].speaker.loop = true;
            }
        }

        // Copies each sound type's speaker and clips from init. An empty clip set becomes one null
        // entry so sfxPlay can always pick index 0.
        soundClip = new SoundClip[System.Enum.GetNames(typeof(ePlayerSoundType)).Length];
        for (int i = 0; i < System.Enum.GetNames(typeof(ePlayerSoundType)).Length; i++) {
            soundClip[i].soundType = (ePlayerSoundType) i;
			soundClip[i].speakerType = init.soundClip[i].speakerType;
            soundClip[i].clip = init.soundClip[i].clip;
			if (soundClip[i].clip.Length == 0) {
				soundClip[i].clip = new AudioClip[1];
			}
        }

    	#endregion -----

    	#region gridsection

        // The hero's starting tile is marked and his sector set before any move, since move and
        // SetTile only compare against these.
        movement.path = new List<Vector2Int>();
		movement.AStarDepth = init.AStarDepth;
		movement.tile = Dungeon_Control.Pos2Tile(transform.position);
		remote.dungeonControl.tileMap[movement.tile.x,movement.tile.y].entity = eTileEntity.player;  // where he stands, as each step marks it
		movement.sectorNow = remote.dungeonControl.tileMap[movement.tile.x,movement.tile.y].sector;
		movement.sectorLast = movement.sectorNow;
		transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;
		movement.speed = init.walkSpeed;

    	#endregion -----

        userAttackList = new List<UserAttack>();
        DoT = new List<DoTClass>();
		
		targetWeightDirection = init.targetWeightDirection;
		targetWeightDistance = init.targetWeightDistance;
		AdjustAutoTargeting(eTargetingWeight.min);

        // Three entries, one per attack mode, each with its mode set. Empty sound arrays avoid
        // nulls until weapons supply clips; fist uses init's unarmed sounds.
        attEquip = new AttackComponent[3];
        attack = new AttackComponent[3];

        for (int i = 0; i < 3; i++) {
        	attEquip[i] = new AttackComponent();
	        attack[i] = new AttackComponent();
	        
	        attack[i].mode = (eAttackMode) i;

            attEquip[i].sfxBlock = new AudioClip[0];
	        attEquip[i].sfxWeapon = new AudioClip[0];
	        attEquip[i].sfxImpact = new AudioClip[0];
        }
        attEquip[(int) eAttackMode.fist].sfxBlock = init.sfxUnarmedBlock;
        attEquip[(int) eAttackMode.fist].sfxImpact = init.sfxUnarmedImpact;
        attEquip[(int) eAttackMode.fist].sfxWeapon = init.sfxUnarmedWeapon;

        if (startLvl > 0) {
            lvl = startLvl;
        } else {
            lvl = init.lvl;
        }

        // Stat and skill points for each level above 1.
        statPoints.avaliable = init.statPointPerLevel * (lvl-1);
        skillPointsAvaliable = init.skillPointPerLevel * (lvl-1);

        AI.autoFightModeOn = true;
        AI.agroRange = init.agroRange;
        AI.meleeRange = init.attackRangeFist;
        AI.attackRange = AI.meleeRange;
        AI.attackStarted = false;

        AI.splinterRange = init.splinterRange;

        attack[(int) eAttackMode.fist].speed = init.attackSpeedFist;
        attack[(int) eAttackMode.fist].range = AI.meleeRange;
        animator.SetFloat("attSpeed",attack[(int) eAttackMode.fist].speed);
        animator.SetFloat("attackMode",0); // FISTMODE
        animator.SetFloat("attackClip",0);
        animator.SetFloat("idleWalkFactor",0);

        // exp starts at the floor of the starting level, so the XP bar starts empty.
        exp = init.experience[lvl-1];
        UpdateXPBar();
        UpdateStats();
        life = lifeMax;
        lifeRegInterval = init.lifeRegInterval;

		lifebarColor = new Color(1f,0f,0f,1f);
    }
    #endregion

    #region attack

    /// <summary>
    /// Stores a weapon's block, attack and impact clips for its attack mode.
    /// </summary>
    void updateItemSound(ItemClass newItem, int attMode) {
		attEquip[attMode].sfxBlock = newItem.sfxBlock;
		attEquip[attMode].sfxWeapon = newItem.sfxAttack;
		attEquip[attMode].sfxImpact = newItem.sfxImpact;
    }

    /// <summary>
    /// Points the block, weapon and impact sound types at the clips of the given mode;
    /// InitAttackState calls it on every attack.
    /// </summary>
    void updateAttackSound(int attMode) {

		soundClip[(int) ePlayerSoundType.block].clip = attEquip[attMode].sfxBlock;
		soundClip[(int) ePlayerSoundType.weapon].clip = attEquip[attMode].sfxWeapon;
		soundClip[(int) ePlayerSoundType.impact].clip = attEquip[attMode].sfxImpact;
    }
    #endregion

    #region helper
    /// <summary>
    /// Linear search by type. A missing type logs an error and changes nothing.
    /// </summary>
    public void setComp(ComponentClass[] comp, eCompType type, int value) {
        for (int i = 0; i < comp.Length; i++) {
            if (comp[i].type == type) {
                comp[i].value = value;
                return;
            }
        }
        Debug.LogError("setComp():cannot find Component(" + type.ToString("G") + ")");
    }

    /// <summary>
    /// Linear search by type. A missing type logs an error and returns -9999999f.
    /// </summary>
    public float getComp(ComponentClass[] comp, eCompType type) {
        for (int i = 0; i < comp.Length; i++) {
            if (comp[i].type == type) {
                return comp[i].value;
            }
        }
        Debug.LogError("getComp():cannot find Component(" + type.ToString("G") + ")");
        return -9999999f;
    }

    /// <summary>
    /// Same lookup for item components, with the same return on a missing type.
    /// </summary>
    public float getItemComp(List<ItemComponent> comp, eItemCompType type) {
        for (int i = 0; i < comp.Count; i++) {
            if (comp[i].type == type) {
                return comp[i].value;
            }
        }
        Debug.LogError("getComp():cannot find ItemComponent(" + type.ToString("G") + ")");
        return -9999999f;
    }

	/// <summary>
	/// These sort the given list in place with comparers from Enemy_Control; ChooseAttacker passes
	/// the spawn controller's own list to sortAiWeight.
	/// </summary>
	public void sortAiDistance(List<Enemy_Control> aiList) {
		aiList.Sort(Enemy_Control.CompareAIDistHP);
	}

	public void sortAiLowLife(List<Enemy_Control> aiList) {
		aiList.Sort(Enemy_Control.CompareAILife);
	}

	public void sortAiWeight(List<Enemy_Control> aiList) {
		aiList.Sort(Enemy_Control.CompareWeight);
	}
    #endregion
}
