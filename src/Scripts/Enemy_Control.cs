/*
 * Runs one dungeon enemy each frame: it stays dormant until the player comes near or into sight,
 * then drives a state machine of observing, rushing, attacking, fleeing, being stunned or knocked
 * back and using skills, while handling damage over time, timed stat modifiers and auras.
 * Initialize must run first, after monClass is assigned. Live stats are rebuilt by
 * UpdateComponents as a base value in init combined with the matching modifier entry, so timed
 * effects change stats only through modifier. Other methods request a state change by setting
 * AI.state and AI.doInit, and Update carries it out in its entry pass.
 */
using UnityEngine;
using System.Collections.Generic;


public class Enemy_Control : MonoBehaviour {

	[Header("Basic Stats")]
	public string nameID;
	public int lvl;
	public eLootType TCtype;
	public eEnemyQualityType quality;
	public int xp;

	/// <summary>
	/// Added to both ends of the line-of-sight linecast, so the ray runs half a unit above the two
	/// stored positions.
	/// </summary>
	Vector3 vec3Lift05 = new Vector3(0, 0.5f, 0);

	[Header("Life")]
	public float life;
	public float lifeMax;
	/// <summary>
	/// Indexed by eDamageType. Set when poison or bleeding lands or a freeze starts. Cleared when a
	/// DoT list deals nothing in a tick or the freeze modifier expires. Other enemies read the
	/// poison entry to decide whether this one can still be infected.
	/// </summary>
	public bool[] dotActive;
	/// <summary>
	/// Per-second regeneration, rebuilt by UpdateComponents as init.lifeReg plus the additive
	/// lifeReg modifier.
	/// </summary>
	float lifeReg;

	/// <summary>
	/// One entry per eEnemyMod. Entries start at 1 and act as multipliers; lifeReg starts at 0
	/// because it is added. A timed effect adds its value on start and subtracts it on expiry, so a
	/// damage aura of 0.5 moves the damage entry from 1 to 1.5 and damMax from 10 to 15.
	/// </summary>
	float[] modifier;
	/// <summary>
	/// One timed modifier. Its value sits in modifier from startTime until startTime + duration has
	/// passed. A non-none auraType marks an aura effect, which drives the aura visuals and the
	/// isAuraChild flag.
	/// </summary>
	[System.Serializable] struct structModOverTime {
		public eEnemyMod type;
		public float value;
		public float startTime;
		public float duration;
		public eAuraType auraType;
	}
	[Header("Mod over Time")]
	List<structModOverTime> MoT;

	/// <summary>
	/// path is the list of tiles still to walk, with path[0] the next waypoint. step is the
	/// normalized XZ direction toward that waypoint. tile is the tile this enemy currently claims
	/// in the dungeon tile map.
	/// </summary>
	[System.Serializable] public struct structMovement {
		public List<Vector2Int> path;
		public Vector2 step;
		public Vector2Int tile;
		public Vector3 knockBackPos;
		public Vector3 rammerPos;
		public int AStarDepth;
		/// <summary>
		/// Sector whose LOGIC object this enemy is parented under and whose enemy list holds it.
		/// sectorLast keeps the previous one so SetTile can remove it from that list.
		/// </summary>
		public int sectorNow;
		public int sectorLast;
		/// <summary>
		/// Target tile the rush path was last rebuilt for. Move rebuilds the path only when the
		/// target's tile differs from this.
		/// </summary>
		public Vector2Int oldTargetTile;

		/// <summary>
		/// rushSpeed is in world units per second along step. animSpeed is the raw speed modifier
		/// fed to the animator, so a slow of -0.3 plays the walk at 0.7.
		/// </summary>
		public float rushSpeed;
		public float animSpeed;
	}
	[Header("Movement")]
	public structMovement movement;

	/// <summary>
	/// Live offensive values. The elemental dam fields are multipliers on the rolled base damage,
	/// not flat amounts: damFire 0.5 with a roll of 10 gives 5 fire. CtC is a percent chance to
	/// double the roll. speed is the wind-up before a hit lands, and rate becomes the delay between
	/// attacks.
	/// </summary>
	[System.Serializable] public struct AttackComponent {
		public eEnemyAttackMode mode;
		public eGrenadeType grenadeType;
		public int grenadeEffectRadiusMin;
		public int grenadeEffectRadiusMax;
		public float toHit;
		public float damMin;
		public float damMax;
		public float CtC;
		public int CtCAdd;
		public int rating;
		public float range;
		public float speed;
		public float rate;
		public float lifeDrain;
		public float damFire;
		public float durFire;
		public float damIce;
		public float durIce;
		public float damPoison;
		public float durPoison;
		public float damMagic;
		public float durMagic;
		public float damBleeding;
		public float durBleeding;
		public int damDeath;
		public float damReflect;
	}
	[Header("Offensive Stats")]
	public AttackComponent attack;
	/// <summary>
	/// Two lists: index 0 holds poison and index 1 holds bleeding. Each entry stores damage per
	/// second until its duration runs out.
	/// </summary>
	List<DoTClass>[] DoT;
	/// <summary>
	/// Per-list carry of tick damage below 1 point, held until the sum reaches 1.
	/// </summary>
	float[] smallDoT;
	float lastDotTime;
	/// <summary>
	/// Seconds between DoT ticks, set to 0.1 in Initialize.
	/// </summary>
	float dotInterval;

	/// <summary>
	/// toBlock is rebuilt by UpdateComponents and capped at 0.35, or at 0.75 on an enemy whose own
	/// aura is immortal.
	/// </summary>
	[System.Serializable] public struct DefenseComponent {
		public int rating;
		public float toBlock;
		public float damDec;
	}
	[Header("Defensive Stats")]
	public DefenseComponent defense;
	/// <summary>
	/// Indexed by eDamageType. strength is the fraction removed from incoming damage, so 0.25 turns
	/// 40 into 30.
	/// </summary>
	ResistanceClass[] resist;

	/// <summary>
	/// One timer record per eEnemyState, indexed by the enum value.
	/// </summary>
	StateMachine[] state;
	/// <summary>
	/// startTime marks when the state was entered and duration is how long it lasts. delay is the
	/// gap that must pass after lastTime before the state may be entered again. For hit, blinded,
	/// stunned and flee, lastTime is set to the state's end time, so the delay counts from the end.
	/// chance is the roll used by the random triggers.
	/// </summary>
	struct StateMachine {
		public eEnemyState stateType;
		public float startTime;
		public float lastTime;
		public float defaultDuration;
		public float duration;
		public float delay;
		public float chance;
	}
	/// <summary>
	/// Visibility, range and state flags for the AI. state is the current state and doInit asks
	/// Update to run its entry pass. lastTimeLoS is refreshed by every successful line-of-sight
	/// check, and agroDuration is how long the enemy stays active without sight.
	/// </summary>
	[System.Serializable] public struct EnemyBehaviour {
		public bool isActive;
		public bool isAlive;
		public bool isOnScreen;
		public bool isTargetable;
		public bool readyToFight;
		public bool isVisible;
		public bool lineOfSightToPlayer;
		public bool lineOfSightToTarget;
		public Vector3 targetPosition;
		public float lastTimeLoS;
		public bool blind;
		public float visibleRange;
		public float spotRange;
		public float chanceToSpot;
		public float spotInterval;
		public float lastSpotCheck;
		public bool firstAgro;
		public bool agroOn;
		public float agroRange;
		public float agroDuration;
		public float rushRange;
		public float alertRange;
		public float alertChance;
		public eEnemyState state;
		public bool doInit;
		public bool listenToOtherDied;
		public float forcedStateDuration;
		public bool forcedState;
		public bool forcedAgro;
		public bool enraged;
		public bool frozen;
	}
	[Header("AI-Behaviour")]
	public EnemyBehaviour AI;
	/// <summary>
	/// Base stats before timed modifiers. Initialize multiplies the prefab's values by monClass and
	/// quality factors, so a prefab damMin of 1 becomes monClass.damMin times qualityScale.damage.
	/// </summary>
	public struct strInit {
		public float damMax;
		public float damMin;
		public float damFire;
		public float damIce;
		public float damBleeding;
		public float damPoison;
		public float damMagic;
		public int attackRating;
		public float attackSpeed;
		public int defense;
		public float rushSpeed;
		public float agroRange;
		public float attackRange;
		public float lifeReg;
		public float CtB;
		public float damageReflect;
	}

	[Header("Aura")]
	public eAuraType auraType;
	/// <summary>
	/// auraValue is the modifier amount each pulse gives. auraRange limits which roaming enemies
	/// receive it. auraMod is the stat chosen in InitAura.
	/// </summary>
	float auraValue;
	float auraRange;
	/// <summary>
	/// True while this enemy carries an aura modifier, which keeps other aura carriers from picking
	/// it as a recipient.
	/// </summary>
	bool isAuraChild;
	eEnemyMod auraMod;
	float auraLastTime;

	/// <summary>
	/// State of the resurrect skill. lastCall enforces resurrectInterval, and the resurrectMon
	/// fields keep a snapshot of the dead enemy to respawn.
	/// </summary>
	struct strSkillBehaviour {
		public eEnemySkillType type;
		public float resurrectChance;
		public float resurrectInterval;

		public float lastCall;
		public eEnemyQualityType resurrectMonQuality;
		public int resurrectMonLvl;
		public Vector3 resurrectMonPos;
		public MonsterClass resurrectMonClass;
	}
	strSkillBehaviour skill;

	[Header("Misc")]
	public float distanceToPlayer;
	public float distanceToTarget;
	public float angleToPlayer;
	/// <summary>
	/// Sum of the facing factor and the distance, each scaled by the player's weights.
	/// CompareWeight sorts by it.
	/// </summary>
	public float sortWeight;
	public bool isEntity;
	public string entityID;

	/// <summary>
	/// Damage below 1 point is stored here until the sum reaches 1, so tiny hits are not lost.
	/// </summary>
	float saveSmallDamage;
	Camera gameCam;
	GameObject goBuffFX;
	GameObject[] goBuff;
	ParticleSystem[] buffFX;
	Animator animator;

	[Header("Enemy Mesh & Material-specs")]
	GameObject mesh;
	List<Material> difMat;

	GameObject rig;
	GameObject visuals;
	GameObject auraPlane, auraSphere;
	GameObject debugSphere;
	GameObject outline;
	GameObject freezeMesh;
	GameObject specialEffectDeath;

	[System.NonSerialized] public MonsterClass monClass;
	RemoteScript remote;
	public strInit init;

	SoundPlayer[] soundPlayer;
	SoundClip[] soundClip;
	AudioSource audioBuffSFX;
	AudioClip[] sfxBuff;

	/// <summary>
	/// Kill sets deathStartTime, and Update uses it to time the corpse sinking. corpseDownStart
	/// then times the removal.
	/// </summary>
	float deathStartTime;
	bool corpseDown;
	float corpseDownStart;
	public bool resurrected;

	/// <summary>
	/// This enemy's own frame time. When frames are skipped it holds the time summed over them.
	/// </summary>
	float deltaTime;
	bool resetDeltaTime;

	/// <summary>
	/// Each frame does one of these in order: sink the corpse, check whether a dormant enemy wakes,
	/// switch off when too far or unseen too long, skip the frame if not ready to fight, then pick
	/// a target, pulse the aura, tick DoT, timed modifiers and regeneration, and run the two-pass
	/// state machine.
	/// </summary>
	void Update () {
		// A global sleep freezes everything, including corpse sinking.
		if (remote.gameControl.allEnemiesSleep || remote.gameControl.sleepCheat) {
			return;
		}
		if (AI.isAlive == false) {
			// DEATH-PROCEDURE
			if (corpseDown == false) {
				// The corpse lies for 2 seconds before it starts sinking. At that moment, one
				// nearby listener is told about the death.
				if (Time.time - deathStartTime > 2) {
					corpseDown = true;
					freezeMesh.SetActive(false);
					corpseDownStart = Time.time;
					if (remote.spawnControl.enemies[(int)eEnemyList.active].Count > 0) {
						// search for the closest active enemy in sight. If he has "listenOtherDies=true" inform him about my dying
						int listenerIndex = 0; bool found = false; float closest = 5f;
						for (int i = 0; i < remote.spawnControl.enemies[(int)eEnemyList.active].Count; i ++) {
							float distance = Vector3.Distance(remote.spawnControl.enemies[(int)eEnemyList.active][i].transform.position, transform.position);
							if (remote.spawnControl.enemies[(int)eEnemyList.active][i].AI.listenToOtherDied == true &&
							    remote.spawnControl.enemies[(int)eEnemyList.active][i].CheckLineOfSight(transform.position) &&
							    distance < closest) {
								listenerIndex = i;
								closest = distance;
								found = true;
							}
						}
						if (found == true) {
							remote.spawnControl.enemies[(int)eEnemyList.active][listenerIndex].OtherEnemyDied(this);
						}
					}
				}
			}
			if (corpseDown == true) {
				// The body sinks by deltaTime/8 each frame for 3 seconds, then the GameObject is
				// destroyed.
				if (Time.time - corpseDownStart > 3f) {
					Destroy(this.gameObject);
				} else {
					this.transform.Translate(Vector3.down * deltaTime / 8f, Space.World);
				}
			}
			return;
		}
		// A dormant enemy wakes when the player is within visibleRange and either in sight or
		// inside agroRange. It then joins the active list.
		if (AI.isActive == false) {
			// ROAM PHASE
			if (Random.value < 1f) {
				distanceToPlayer = Vector3.Distance(transform.position, remote.playerControl.transform.position);
				if (distanceToPlayer < AI.visibleRange) {
					AI.lineOfSightToPlayer = CheckLineOfSight(remote.playerControl.transform.position);
					if (AI.lineOfSightToPlayer == true || distanceToPlayer < AI.agroRange) {
						AI.isActive = true;
						AI.lastTimeLoS = Time.time;  // woken by nearness, it stays awake its agro duration without sight
						AI.firstAgro = true;
						remote.spawnControl.AddToEnemyList(eEnemyList.active, this);
					}
				}
			}
			return;
		}
		// AUSSCHEIDUNGS-PHASE
		distanceToPlayer = Vector3.Distance(transform.position, remote.playerControl.transform.position);
		// The enemy wakes inside visibleRange but only switches off beyond 1.2 times that range.
		// With visibleRange 20 it wakes under 20 and sleeps past 24, so it does not flicker at the
		// border.
		if (distanceToPlayer > AI.visibleRange * 1.2f) {
			AI.isActive = false;
			UpdateVisibility(false);
			remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, this);
			Select (false);
			animator.SetFloat("speed",0);
			return;
		}
		// LoS-Check
		AI.lineOfSightToPlayer = CheckLineOfSight(remote.playerControl.transform.position);
		// CheckLineOfSight refreshes lastTimeLoS whenever it succeeds, so this measures the time
		// since the enemy last saw anything.
		if (AI.lineOfSightToPlayer == false && Time.time - AI.lastTimeLoS > AI.agroDuration) {
			AI.isActive = false;
			UpdateVisibility(false);
			remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, this);
			Select (false);
			animator.SetFloat("speed",0);
			return;
		}
		// Viewport coordinates are checked against two rects. Targetable enemies join the
		// targetable list and are drawn only while the player can see them. The narrower on-screen
		// rect sets only isOnScreen.
		Vector3 pos = gameCam.WorldToViewportPoint(transform.position);
		if (remote.gameControl.rectTargetable.Contains(pos)) {
			AI.isTargetable = true;
			if (remote.gameControl.rectOnScreen.Contains(pos)) {
				AI.isOnScreen = true;
			} else {
				AI.isOnScreen = false;
			}
			UpdateVisibility(AI.lineOfSightToPlayer);
			remote.spawnControl.AddToEnemyList(eEnemyList.targetable, this);
		} else {
			AI.isOnScreen = false;
			AI.isTargetable = false;
			UpdateVisibility(false);
			remote.spawnControl.RemoveFromEnemyList(eEnemyList.targetable, this);
			Select(false);
		}

		// Low Level enemies doesnt do updates on some frames for a better performance
		if (AI.readyToFight == true) {
			if (resetDeltaTime == true) {
				resetDeltaTime = false;
				deltaTime = Time.deltaTime;
			}
			resetDeltaTime = true;
		} else {
			if (Random.value < 0.5f) {
				if (resetDeltaTime == true) {
					resetDeltaTime = false;
					deltaTime = Time.deltaTime;
				}
				resetDeltaTime = true;
			} else {
				if (resetDeltaTime == true) {
					resetDeltaTime = false;
					deltaTime = Time.deltaTime;
				} else {
					deltaTime += Time.deltaTime;
				}
				return;
			}
		}

		// Check for new goal or baitor
		if (remote.dungeonControl.bait.active == true) {
			if (CheckLineOfSight(remote.dungeonControl.bait.pos) == true) {
				AI.lineOfSightToTarget = true;
				float dBait = Vector3.Distance(transform.position, remote.dungeonControl.bait.pos);
				if (AI.lineOfSightToPlayer == true) {
					if (dBait < distanceToPlayer) {
						distanceToTarget = dBait;
						AI.targetPosition = remote.dungeonControl.bait.pos;
					} else {
						distanceToTarget = distanceToPlayer;
						AI.targetPosition = remote.playerControl.transform.position;
					}
				} else {
					distanceToTarget = dBait;
					AI.targetPosition = remote.dungeonControl.bait.pos;
				}
			} else {
				distanceToTarget = distanceToPlayer;
				AI.lineOfSightToTarget = AI.lineOfSightToPlayer;
				AI.targetPosition = remote.playerControl.transform.position;
			}
		} else {
			distanceToTarget = distanceToPlayer;
			AI.lineOfSightToTarget = AI.lineOfSightToPlayer;
			AI.targetPosition = remote.playerControl.transform.position;
		}
		// The dot product of the player's facing with the direction from this enemy to the player
		// lies in [-1, 1] and is shifted into [0, 1]. A perpendicular position gives 0.5.
		angleToPlayer = (Vector3.Dot(remote.playerControl.transform.forward, Vector3.Normalize(remote.playerControl.transform.position - transform.position)) + 1)/2;
		// 1 = direcly in front / 0 = behind
		sortWeight = (angleToPlayer * remote.playerControl.weightDirection) + (distanceToPlayer * remote.playerControl.weightDistance);

		// ApplyAuraBuff
		if (auraType != eAuraType.none) {
			if (Time.time - auraLastTime > 2f && AI.state != eEnemyState.stunned) {
				auraLastTime = Time.time;
				// With an immortal aura of 100 or more, the carrier gets only 50. If its base CtB
				// is 0, the ctB modifier becomes 51 and toBlock becomes 0.51, within the 0.75 cap.
				if (auraMod == eEnemyMod.ctB && auraValue >= 100) {
					AddModOverTime(auraMod, 50f, 2.1f, auraType);
				} else {
					AddModOverTime(auraMod, auraValue, 2.1f, auraType);
				}
				if (remote.spawnControl.enemies[(int)eEnemyList.roaming].Count > 0) {
					List<Enemy_Control> aura = new List<Enemy_Control>();
					int maxEnemies = 8;
					foreach(Enemy_Control go in remote.spawnControl.enemies[(int)eEnemyList.roaming]) {
						// Recipients must be normal quality, not already carrying an aura
						// modifier, within auraRange and visible to the carrier. At most 8 are
						// taken per pulse. Monsters flagged noDamageAura are skipped for the
						// damage-type auras.
						if (go.quality == eEnemyQualityType.normal && go.isAuraChild == false && Vector3.Distance(transform.position, go.transform.position) <= auraRange && CheckLineOfSight(go.transform.position)) {
							if (go.monClass.noDamageAura == true) {
								if (auraMod == eEnemyMod.damFire || auraMod == eEnemyMod.damIce || auraMod == eEnemyMod.damPoison || auraMod == eEnemyMod.damage) {
									continue;
								}
							}
							aura.Add(go);
							maxEnemies -= 1;
							if (maxEnemies <= 0) {
								break;
							}
						}
					}
					if (aura.Count > 0) {
						foreach(Enemy_Control go in aura) {
							// Each recipient of a strong immortal aura has a 50% chance per pulse
							// to get the full value. Its toBlock is then capped at 0.35 unless its
							// own auraType is immortal.
							if (auraMod == eEnemyMod.ctB && auraValue >= 100) {
								if (Random.value > 0.5f) {
									go.AddModOverTime(auraMod, auraValue, 4f, auraType);
								}
							} else {
								go.AddModOverTime(auraMod, auraValue, 4f, auraType);
							}
						}
					}
				}
			}
		}

		// Damage Over Time
		GetDamageOverTime();

		// Modificaton Over Time
		ModifyOverTime();

		// Life-Regeneration
		LifeRegeneration();

		// Transition pass. It runs only when no entry is pending and decides whether the current
		// state is finished. Setting doInit here lets the entry pass below run in the same frame.
		if (AI.doInit == false) {
			switch(AI.state) {
			// Forced agro turns a flight into a rush. A Move that returns false means the flee
			// path ended or was blocked.
			case eEnemyState.flee:
				if (AI.forcedAgro == true) {
					DisableBuffFX(eEnemyBuffFX.flee);
					AI.state = eEnemyState.rush;
					AI.doInit = true;
				}
				if (Move(movement.rushSpeed) == false) {
					DisableBuffFX(eEnemyBuffFX.flee);
					animator.SetFloat("speed",0);
					AI.state = eEnemyState.goAgressive;
					AI.doInit = true;
				}
				break;
			case eEnemyState.rush:
				// A rushing enemy stops to attack at 0.8 of its range, which leaves some margin
				// while the target moves; goAgressive uses the full range. Beyond rushRange, or
				// when Move fails, the enemy drops back to observe and stops being ready to fight.
				if (distanceToTarget < attack.range * 0.8f && AI.lineOfSightToTarget == true) {
					animator.SetFloat("speed",0);
					if (attack.mode == eEnemyAttackMode.rammer) {
						AI.state = eEnemyState.rammer;
					} else {
						AI.state = eEnemyState.attack;
					}
					AI.doInit = true;
				} else if (distanceToTarget > AI.rushRange || Move(movement.rushSpeed) == false) {
					GetReadyToFight(false);
				}
				break;
			case eEnemyState.rushDelay:
				// The taunt before the first rush lasts the randomized rushDelay duration.
				if (Time.time - state[(int)eEnemyState.rushDelay].startTime > state[(int)eEnemyState.rushDelay].duration) {
					AI.state = eEnemyState.rush;
					AI.doInit = true;
				}
				break;
			case eEnemyState.hit:
				if (Time.time - state[(int)eEnemyState.hit].startTime > state[(int)eEnemyState.hit].duration) {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.blinded:
				// When blindness or stun ends, the enemy enrages rather than just resuming.
				if (Time.time - state[(int)eEnemyState.blinded].startTime > state[(int)eEnemyState.blinded].duration) {
					DisableBuffFX(eEnemyBuffFX.blinded);
					AI.state = eEnemyState.enrage;
					AI.doInit = true;
				}
				break;
			case eEnemyState.stunned:
				if (Time.time - state[(int)eEnemyState.stunned].startTime > state[(int)eEnemyState.stunned].duration) {
					DisableBuffFX(eEnemyBuffFX.stunned);
					AI.state = eEnemyState.enrage;
					AI.doInit = true;
				}
				break;
			case eEnemyState.rammer:
				// A charge ends within 0.5 units of rammerPos. The enemy claims its landing tile
				// if that tile is valid for a hovering spawn; otherwise it dies. Meeting the
				// target within 1 unit mid-charge deals damage, claims the tile and starts a flee.
				if (Vector3.Distance(transform.position,movement.rammerPos) < 0.5f ) {
					movement.tile = Dungeon_Control.Pos2Tile(transform.position);
					if (remote.dungeonControl.TileIsValidHoverSpawn(movement.tile)) {
						SetTile(movement.tile);
						AI.state = eEnemyState.observe;
						AI.doInit = true;
					} else {
						Kill();
					}
				} else {
					if (distanceToTarget < 1) {
						MakeDamage(BaitIsClose());
						movement.tile = Dungeon_Control.Pos2Tile(transform.position);
						SetTile (movement.tile);
						AI.state = eEnemyState.flee;
						AI.doInit = true;
					} else {
						// Lerp by 10 times deltaTime moves a fixed fraction of the remaining
						// distance each frame, so the charge slows as it nears rammerPos.
						transform.position = Vector3.Lerp(transform.position, movement.rammerPos, 10f * deltaTime);
					}
				}
				LookAtPos(movement.rammerPos);
				break;
			case eEnemyState.knockBack:
				// A knockback glides to its goal and always ends in a stun.
				if (Vector3.Distance(transform.position, movement.knockBackPos) < 0.5f ) {
					movement.tile = Dungeon_Control.Pos2Tile(movement.knockBackPos);
					SetTile(movement.tile);
					AI.state = eEnemyState.stunned;
					AI.doInit = true;
				} else {
					transform.position = Vector3.Lerp(transform.position, movement.knockBackPos, 10f * deltaTime);
				}
				break;
			case eEnemyState.attack:
				// The hit lands attack.speed seconds after the attack state began, as a wind-up,
				// and then the state ends right away. UpdateComponents keeps that wind-up at 0.2 s
				// or more.
				if (Time.time - state[(int)eEnemyState.attack].startTime > attack.speed) {
					state[(int)eEnemyState.attack].lastTime = Time.time;
					if (attack.mode == eEnemyAttackMode.melee) {
						MakeDamage(BaitIsClose());
					} else if (attack.mode == eEnemyAttackMode.ranged) {
						// The missile look follows the first element present in this order: magic,
						// fire, poison, ice, otherwise physical.
						eMissFX type;
						if (attack.damMagic > 0) {
							type = eMissFX.magic;
						} else if (attack.damFire > 0) {
							type = eMissFX.fire;
						} else if (attack.damPoison > 0) {
							type = eMissFX.poison;
						} else if (attack.damIce > 0) {
							type = eMissFX.ice;
						} else {
							type = eMissFX.physic;
						}
						remote.missControl.launchMissileEnemy(this, this.transform, type);
					} else if (attack.mode == eEnemyAttackMode.spray) {
						MakeDamage(BaitIsClose());
					} else if (attack.mode == eEnemyAttackMode.grenade) {
						float dam = 0;
						float dur = 0;

						// Grenade damage is the element multiplier times a base roll: damPoison
						// 0.5 with a roll of 8 gives 4. Grenade types not listed launch with 0
						// damage and 0 duration.
						switch(attack.grenadeType) {
						case eGrenadeType.spit: 
							dam = attack.damPoison * Random.Range(attack.damMin, attack.damMax);
							dur = attack.durPoison;
							break;
						case eGrenadeType.fire:
							dam = attack.damFire * Random.Range(attack.damMin, attack.damMax);
							dur = attack.durFire;
							break;
						case eGrenadeType.magic: 
							dam = attack.damMagic * Random.Range(attack.damMin, attack.damMax);
							dur = attack.durMagic;
							break;
						}
						remote.grenadeControl.launchGrenade(transform.position, AI.targetPosition, transform.rotation, attack.grenadeType, dam, dur, Random.Range(attack.grenadeEffectRadiusMin, attack.grenadeEffectRadiusMax), true);
					}
					// Resetting lastTime to 0 makes the flee delay check pass unless the delay
					// exceeds the whole game time.
					if (state[(int)eEnemyState.flee].chance >= 1) {
						// if the chance-value is "1" the creature will only stays 1 attack before it flees!
						state[(int)eEnemyState.flee].lastTime = 0f;
						AI.state = eEnemyState.flee;
					} else {
						AI.state = eEnemyState.goAgressive;
					}
					AI.doInit = true;
				}
				LookAtPos(AI.targetPosition);
				break;
			case eEnemyState.skill:
				// After the cast time, the stored dead enemy is respawned at its position with its
				// class, level and quality.
				if (Time.time -state[(int)eEnemyState.skill].startTime > state[(int)eEnemyState.skill].duration) {
					state[(int)eEnemyState.skill].lastTime = Time.time;
					switch(skill.type) {
					case eEnemySkillType.resurrect:
						remote.spawnControl.InitSpawnNewEnemy(skill.resurrectMonPos, skill.resurrectMonClass, skill.resurrectMonLvl, skill.resurrectMonQuality, 1f, 1f);
						remote.gameControl.StartParticleFX(skill.resurrectMonPos, eParticleFX.respawn);
						remote.gameControl.SfxPlay(eUIsoundType.respawn, eUIspeakerType.ambient);
						break;
					default:
						break;
					}
					AI.state = eEnemyState.goAgressive;
					AI.doInit = true;
				}
				LookAtPos(skill.resurrectMonPos);
				break;
			case eEnemyState.observe:
				// Only enemies ready to fight may spot the target while observing.
				if (AI.readyToFight == true) {
					if (SpotCheck() == true) {
						AI.state = eEnemyState.goAgressive;
						AI.doInit = true;
					}
				}
				break;
			default:
				break;
			}
		}
		// Entry pass. Each state first checks its delay since lastTime and falls back to observe
		// if entered too soon. A doInit set here is not handled until the next frame, because the
		// transition pass is skipped while doInit is true.
		if (AI.doInit == true) {
			AI.doInit = false;
			List<Vector2Int> tile = new List<Vector2Int>();

			switch(AI.state) {
			case eEnemyState.flee:
				// The flee target lies away from the player: 0.9 of attack range for ranged
				// attackers, otherwise 8 units. A flight also alerts nearby buddies.
				if (Time.time - state[(int)eEnemyState.flee].lastTime > state[(int)eEnemyState.flee].delay) {
					remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
					AlertBuddies();
					tile = GetNewPath(Dungeon_Control.Pos2Tile(getFleePos(remote.playerControl.transform.position, attack.range * 0.9f)));
					if (tile.Count > 0) {
						EnableBuffFX (eEnemyBuffFX.flee);
						ResetStateTimer(eEnemyState.flee);
						// lastTime is set to the flight's end, so the flee delay is counted from
						// when fleeing stops.
						state[(int)eEnemyState.flee].lastTime = Time.time + state[(int)eEnemyState.flee].duration;
						movement.path = tile;
						movement.step = GetStep (transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
						animator.SetFloat("speed",movement.animSpeed);
						animator.SetFloat("walkType",0.5f);
					} else {
						AI.state = eEnemyState.observe;
						AI.doInit = true;
					}
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.rushDelay:
				// Clearing firstAgro means later goAgressive decisions go straight to rush without
				// another taunt.
				remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
				sfxPlay(eEnemySoundType.taunt);
				animator.SetFloat("speed",0);
				animator.SetTrigger("agro");
				AI.firstAgro = false;

				ResetStateTimer(eEnemyState.rushDelay);
				break;
			case eEnemyState.rush:
				remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
				AlertBuddies();
				AI.firstAgro = false;
				tile = GetNewPath(Dungeon_Control.Pos2Tile(AI.targetPosition));
				if (tile.Count > 0) {
					// do not add to BlackList! enemies can be running away for a while until they agro in the next second
					movement.path = tile;
					movement.step = GetStep (transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
					animator.SetFloat("speed",movement.animSpeed);
					animator.SetFloat("walkType",1f);
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.hit:
				if (Time.time - state[(int)eEnemyState.hit].lastTime > state[(int)eEnemyState.hit].delay) {
					sfxPlay(eEnemySoundType.hit);
					animator.SetFloat("speed",0);
					animator.SetTrigger("hit");
					ResetStateTimer(eEnemyState.hit);
					state[(int)eEnemyState.hit].lastTime = Time.time + state[(int)eEnemyState.hit].duration;
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.blinded:
				if (Time.time - state[(int)eEnemyState.blinded].lastTime > state[(int)eEnemyState.blinded].delay) {
					EnableBuffFX(eEnemyBuffFX.blinded);
					animator.SetFloat("speed",0);
					animator.SetTrigger("agro");
					ResetStateTimer(eEnemyState.blinded);
					state[(int)eEnemyState.blinded].lastTime = Time.time + state[(int)eEnemyState.blinded].duration;
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.stunned:
				if (Time.time - state[(int)eEnemyState.stunned].lastTime > state[(int)eEnemyState.stunned].delay) {
					EnableBuffFX(eEnemyBuffFX.stunned);
					animator.SetFloat("speed",0);
					animator.SetTrigger("hit");
					ResetStateTimer(eEnemyState.stunned);
					state[(int)eEnemyState.stunned].lastTime = Time.time + state[(int)eEnemyState.stunned].duration;
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.knockBack:
				if (Time.time - state[(int)eEnemyState.knockBack].lastTime > state[(int)eEnemyState.knockBack].delay) {
					animator.SetFloat("speed",0);
					animator.SetTrigger("hit");
					ResetStateTimer(eEnemyState.knockBack);
					state[(int)eEnemyState.knockBack].lastTime = Time.time;
					// The knockback goal lies 3 to 5 units away from the player, limited by the
					// tile line check. The tile is released during the glide and claimed again on
					// landing.
					movement.knockBackPos = getKnockBackPos(remote.playerControl.transform.position, 5f * Random.Range(0.6f, 1f));
					ClearTile(movement.tile);
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.rammer:
				if (Time.time - state[(int)eEnemyState.rammer].lastTime > state[(int)eEnemyState.rammer].delay) {
					remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
					sfxPlay(eEnemySoundType.taunt);
					animator.SetFloat("speed",1f);
					animator.SetFloat("walkType",1f);
					ResetStateTimer(eEnemyState.rammer);
					state[(int)eEnemyState.rammer].lastTime = Time.time;
					// The ram aims at 1.8 to 2.2 times the target distance along the line through
					// the target, so it charges past it: a target 4 units away gives a goal 7.2 to
					// 8.8 units out.
					movement.rammerPos = getRammingPos(AI.targetPosition,distanceToTarget * Random.Range(1.8f,2.2f));
					ClearTile(movement.tile);
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.attack:
				// The attack delay is attack.rate, set in Initialize. lastTime is stamped here and
				// again when the hit lands, so the next attack waits from the strike.
				if (Time.time - state[(int)eEnemyState.attack].lastTime > state[(int)eEnemyState.attack].delay) {
					remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
					sfxPlay(eEnemySoundType.attack);
					animator.SetFloat("speed",0);
					animator.SetTrigger("attack");
					ResetStateTimer(eEnemyState.attack);
					state[(int)eEnemyState.attack].lastTime = Time.time;
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			case eEnemyState.skill:
				if (Time.time - state[(int)eEnemyState.skill].lastTime > state[(int)eEnemyState.skill].delay) {
					sfxPlay(eEnemySoundType.skill);
					animator.SetFloat("speed",0);
					animator.SetTrigger("skill");
					ResetStateTimer(eEnemyState.skill);
					state[(int)eEnemyState.skill].lastTime = Time.time;
					// Skills other than resurrect have no action here and return straight to
					// observe.
					switch(skill.type) {
					case eEnemySkillType.resurrect:
						remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
						remote.gameControl.StartParticleFX(skill.resurrectMonPos, eParticleFX.respawnPrepare);
						break;
					default:
						AI.state = eEnemyState.observe;
						AI.doInit = true;
						break;
					}
				} else {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				}
				break;
			// Observing enemies leave the in-fight list.
			case eEnemyState.observe:
				DisableBuffFX(eEnemyBuffFX.flee);
				DisableBuffFX(eEnemyBuffFX.blinded);
				remote.spawnControl.RemoveFromEnemyList(eEnemyList.inFight, this);
				animator.SetFloat("speed",0);
				break;
			case eEnemyState.enrage:
				DisableBuffFX(eEnemyBuffFX.flee);
				DisableBuffFX(eEnemyBuffFX.blinded);
				// The damage modifier rises by 0.8 to 1.2 for 4 seconds, so from the base 1 damage
				// roughly doubles. While enraged, GetDamage also doubles damage taken.
				// ModifyOverTime clears enraged when this modifier expires.
				AddModOverTime(eEnemyMod.damage, Random.Range(0.8f,1.2f), 4, eAuraType.none);
				AI.enraged = true;
				EnableBuffFX (eEnemyBuffFX.enraged);
				AI.state = eEnemyState.goAgressive;
				AI.doInit = true;
				break;
			// Decision hub: attack or ram when in range with sight, give up beyond rushRange,
			// otherwise taunt on the first agro and rush after that.
			case eEnemyState.goAgressive:
				DisableBuffFX(eEnemyBuffFX.flee);
				DisableBuffFX(eEnemyBuffFX.blinded);
				if (AI.readyToFight == false) {
					AI.state = eEnemyState.observe;
					AI.doInit = true;
				} else {
					if (distanceToTarget < attack.range && AI.lineOfSightToTarget == true) {
						animator.SetFloat("speed",0);
						if (attack.mode == eEnemyAttackMode.rammer) {
							AI.state = eEnemyState.rammer;
						} else {
							AI.state = eEnemyState.attack;
						}
						AI.doInit = true;
					} else if (distanceToTarget > AI.rushRange) {
						GetReadyToFight(false);
					} else {
						if (AI.firstAgro == true) {
							AI.state = eEnemyState.rushDelay;
						} else {
							AI.state = eEnemyState.rush;
						}
						AI.doInit = true;
					}
				}
				break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// True when an active bait is nearer than the player. Damage calls pass it so hits go to the
	/// bait.
	/// </summary>
	bool BaitIsClose() {
		if (remote.dungeonControl.bait.active == true && Vector3.Distance(transform.position, remote.dungeonControl.bait.pos) < distanceToPlayer) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Sends the enemy to observe. Passing false also stops it from spotting or fighting until
	/// something sets readyToFight again.
	/// </summary>
	public void GetReadyToFight(bool ready = true) {
		AI.readyToFight = ready;
		AI.state = eEnemyState.observe;
		AI.doInit = true;
	}
	/// <summary>
	/// A target inside agroRange is spotted at once. Inside spotRange, chanceToSpot is rolled at
	/// most once per spotInterval: with 1 s and 0.3, that is a 30% chance each second. A blind
	/// enemy never spots.
	/// </summary>
	bool SpotCheck() {
		if (AI.blind == false && AI.lineOfSightToTarget == true) {
			if (distanceToTarget < AI.agroRange) {
					return true;
			} else if (distanceToTarget < AI.spotRange && Time.time - AI.lastSpotCheck > AI.spotInterval) {
					AI.lastSpotCheck = Time.time;
					if (Random.value < AI.chanceToSpot) {
						return true;
					}
			}
		}
		return false;
	}
	/// <summary>
	/// A pending forced duration is used once and then cleared. Either duration is scaled by 0.8 to
	/// 1.2, so a 2 s default lasts between 1.6 and 2.4 s.
	/// </summary>
	void ResetStateTimer(eEnemyState newState) {
		state[(int)newState].startTime = Time.time;
		if(AI.forcedState == true) {
			AI.forcedState = false;
			state[(int)newState].duration = AI.forcedStateDuration;
		} else {
			state[(int)newState].duration = state[(int)newState].defaultDuration;
		}
		// some freetime variance (is multyplicative so the pattern is reproducable)
		state[(int)newState].duration *= Random.Range(0.8f,1.2f);
	}
	/// <summary>
	/// The given duration replaces the default at the next ResetStateTimer call. If the entry pass
	/// refuses the state because of its delay, the forced flag stays pending for a later state.
	/// </summary>
	public void ForceState(eEnemyState stateType, float duration = 3f) {
		AI.forcedState = true;
		AI.forcedStateDuration = duration;
		AI.state = stateType;
		AI.doInit = true;
	}
	/// <summary>
	/// The outline shows only when selection is on, the target setting allows it and the mesh is
	/// currently visible.
	/// </summary>
	public void Select(bool on) {
		if (on == true && remote.gameControl.gameSettings.showTargetVisualisation == true && mesh.activeInHierarchy == true) {
				outline.SetActive(on);
		} else {
			outline.SetActive(false);
		}
	}
	/// <summary>
	/// Returns true when the enemy moved this frame. It returns false with no path, a zero step,
	/// when the last waypoint is reached, or when every attempt is blocked; in that last case the
	/// path is cleared. Entering a new tile releases the old tile in the tile map and claims the
	/// new one.
	/// </summary>
	bool Move(float speed) {
		if (movement.path != null) {
			if (movement.path.Count > 0) {
				if (movement.step != Vector2.zero) {
					Vector2 step = movement.step;
					Vector3 newPos = new Vector3(transform.position.x + step.x * speed * deltaTime,transform.position.y,transform.position.z + step.y * speed * deltaTime);
					Vector2Int newTile = Dungeon_Control.Pos2Tile(newPos);
					if (movement.tile != newTile) {
						// ist das neue Tile nicht das was ich will
						if (remote.dungeonControl.TileIsNotThisEnemy(newTile,this) == true || remote.dungeonControl.TileIsEmpty(newTile) == false) {
							// DiagonalBlock, vielleicht kann ich einfach nur gerade weiter laufen?
							if (step.x > 0) {
								step.x = 1;
							} else {
								step.x = -1;
							}
							newPos = new Vector3(transform.position.x + step.x * speed * deltaTime, transform.position.y, transform.position.z);
							newTile = Dungeon_Control.Pos2Tile(newPos);
							if (movement.tile != newTile) {
								// ist das neue Tile nicht das was ich will
								if (remote.dungeonControl.TileIsNotThisEnemy(newTile,this) == true || remote.dungeonControl.TileIsEmpty(newTile) == false) { // no way, need a new path
									if (step.y > 0) {
										step.y = 1;
									} else {
										step.y = -1;
									}
									newPos = new Vector3(transform.position.x, transform.position.y, transform.position.z + step.y * speed * deltaTime);
									newTile = Dungeon_Control.Pos2Tile(newPos);
									if (movement.tile != newTile) {
										// ist das neue Tile nicht das was ich will
										if (remote.dungeonControl.TileIsNotThisEnemy(newTile,this) == true || remote.dungeonControl.TileIsEmpty(newTile) == false) { // no way, need a new path
											movement.path.Clear();
											return false;
										}
									}
								}
							}
						}
						ClearTile(movement.tile);
						movement.tile = newTile;
						SetTile(movement.tile);
						// Reaching the waypoint tile pops it and aims at the next one.
						if (movement.tile == movement.path[0]) {
							movement.path.RemoveAt(0);
							if (movement.path.Count == 0) { // no new inbetween goals anymore, goal is reached
								return false;
							} else {
								movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
							}
						}
					// Check for Target change, where the path leads to, could need a new direction
						Vector2Int newGoal = Dungeon_Control.Pos2Tile(AI.targetPosition);
						// update my path ;)
						if (AI.state == eEnemyState.rush && newGoal != movement.oldTargetTile && AI.lineOfSightToTarget == true) {
							movement.oldTargetTile = newGoal;
							List<Vector2Int> path = GetNewPath(newGoal);
							if (path.Count > 0) {
								// do not add to BlackList! enemies can be running away for a while until they agro in the next second
								movement.path = path;
								movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
							}
						}
					}
					// The height is snapped to the dungeon floor before facing and placing the
					// enemy.
					newPos.y = Dungeon_Control.GetHeight(newPos);
					LookAtPos(newPos);
					transform.position = newPos;
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// When checkTileLoS returns the target tile itself, that single tile becomes the path and the
	/// enemy walks straight at it. Otherwise MakePath is asked with the AStarDepth limit. If that
	/// yields nothing, the tile returned by checkTileLoS becomes the only waypoint.
	/// </summary>
	List<Vector2Int> GetNewPath(Vector2Int target) {
		// get a path if player is inside my LoS
		// otherwise direction to target
		List<Vector2Int> path = new List<Vector2Int>();
		Vector2Int newGoal = remote.dungeonControl.checkTileLoS(movement.tile,target);
		if (newGoal != target) {
			// move as much to target as possible to save calculations, enemy will get direction to target once he has los
			// target is out of my sight > get a path ...
			path = remote.dungeonControl.MakePath(transform.position, Dungeon_Control.Tile2Pos(target), movement.AStarDepth); // maybe it is not needed to go all the way
		}
		if (path == null || path.Count == 0) {
			// Direction Game
			path = new List<Vector2Int>();
			path.Add(newGoal);
		}
		return path;
	}
	/// <summary>
	/// Releases a tile so other units can enter it. Callers must pair it with SetTile or the enemy
	/// holds no tile.
	/// </summary>
	void ClearTile(Vector2Int pos) {
		remote.dungeonControl.tileMap[pos.x,pos.y].enemy = null;
		remote.dungeonControl.tileMap[pos.x,pos.y].entity = eTileEntity.none;
	}
	/// <summary>
	/// Claims the tile in the tile map. Crossing into another sector reparents the enemy under that
	/// sector and moves it between the sectors' enemy lists.
	/// </summary>
	void SetTile(Vector2Int pos) {
		remote.dungeonControl.tileMap[pos.x,pos.y].enemy = this;
		remote.dungeonControl.tileMap[pos.x,pos.y].entity = eTileEntity.enemy;
		int newSection = remote.dungeonControl.tileMap[pos.x,pos.y].sector;
		if (movement.sectorNow != newSection) {
			movement.sectorLast = movement.sectorNow;
			movement.sectorNow = newSection;
			transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;
			remote.dungeonControl.Sector[movement.sectorNow].enemy.Add(this);
			remote.dungeonControl.Sector[movement.sectorLast].enemy.Remove(this);
		}
	}
	/// <summary>
	/// Direction on the ground plane only. Equal positions give a zero vector, which Move treats as
	/// no movement.
	/// </summary>
	Vector2 GetStep(Vector3 a, Vector3 b) {
		Vector2 A = new Vector2(a.x, a.z);
		Vector2 B = new Vector2(b.x, b.z);
		return (B - A).normalized;
	}
	/// <summary>
	/// Turns only around the vertical axis, easing by 10 times deltaTime toward the target. A zero
	/// direction leaves the rotation unchanged.
	/// </summary>
	void LookAtPos(Vector3 target) {
		Vector3 FlatDir = (new Vector3(target.x, 0, target.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized;
		if (FlatDir != Vector3.zero) {
			Quaternion rotation = Quaternion.LookRotation(FlatDir);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, deltaTime*10.0f);
		}
	}
	/// <summary>
	/// Against bait there is no hit roll: base roll, crit doubling, then only the first element
	/// present in the order fire, poison, magic, ice. Against the player there is a to-hit roll,
	/// the player's block and one damage entry per element.
	/// </summary>
	public void MakeDamage(bool targetIsBait = false) {
		if (targetIsBait == true) {
			float value = Random.Range(attack.damMin, attack.damMax);
			if (Random.value < attack.CtC / 100f) {
				value *= 2;
			}
			if (attack.damFire > 0) {
				value *= attack.damFire;
			} else if (attack.damPoison > 0) {
				value *= attack.damPoison;
			} else if (attack.damMagic > 0) {
				value *= attack.damMagic;
			} else if (attack.damIce > 0) {
				value *= attack.damIce;
			}
			sfxPlay(eEnemySoundType.impact);
			remote.dungeonControl.damageToBait(value);
		} else {
			// The player's general and mode-specific attack-rating reductions add up, capped at
			// 90%.
			float totalAttackRateDecrease = remote.playerControl.defense.attackRateDecTotal;
			if (attack.mode == eEnemyAttackMode.melee) {
				totalAttackRateDecrease += remote.playerControl.defense.attackRateDecMelee;
			} else if (attack.mode == eEnemyAttackMode.ranged) {
				totalAttackRateDecrease += remote.playerControl.defense.attackRateDecRanged;
			}
			if (totalAttackRateDecrease > 90f) {
				totalAttackRateDecrease = 90f;
			}
			float acEnemy = attack.rating;
				acEnemy = acEnemy - acEnemy * totalAttackRateDecrease / 100f;
			float deDefend = remote.playerControl.defense.rating;
			// Worked numbers: rating 100 cut by 20% gives 80; against player defense 80 that is
			// 2*80/160 = 1; with levels 10 and 10 it is times 0.5, so 0.5. The result is clamped
			// to 0.05 to 0.95, and spray always uses 0.95.
			attack.toHit = 2 * acEnemy / (acEnemy + deDefend) * lvl / (lvl + remote.playerControl.lvl) ;
			attack.toHit = Mathf.Clamp(attack.toHit, 0.05f, 0.95f);	
			if (attack.mode == eEnemyAttackMode.spray) {
				attack.toHit = 0.95f;
			}
			if (Random.value < attack.toHit) {
				// A block needs a shield, melee mode with a one-handed weapon, the block cooldown
				// over and a successful roll on blockChance percent.
				if (remote.playerControl.AI.hasShield == true && remote.playerControl.AI.attackMode == eAttackMode.melee && remote.playerControl.attEquip[(int)eAttackMode.melee].twoHand == false && Time.time - remote.playerControl.defense.blockLastTime > remote.playerControl.defense.blockDelay && Random.value < remote.playerControl.defense.blockChance / 100f) {
					// drop attack
					remote.playerControl.defense.blockLastTime = Time.time;
					sfxPlay(eEnemySoundType.block);
				} else {
					// Each element scales the same base roll, so damFire 0.5 and damIce 0.5 with a
					// roll of 10 give 5 fire and 5 ice. Plain physical damage is sent only when no
					// element is present.
					List<DamageClass> attackDamage = new List<DamageClass>();
					float dam = Random.Range(attack.damMin, attack.damMax);
					if (Random.value < attack.CtC / 100f) {
						dam *= 2;
					}
					if (attack.damFire > 0) {
						attackDamage.Add(new DamageClass(eDamageType.fire, attack.damFire * dam, 0f, 0f));
					}
					if (attack.damPoison > 0) {
						attackDamage.Add(new DamageClass(eDamageType.poison, attack.damPoison * dam, attack.durPoison, 0f));
					}
					if (attack.damBleeding > 0) {
						attackDamage.Add(new DamageClass(eDamageType.bleeding, attack.damBleeding * dam, attack.durBleeding, 0f));
					}
					if (attack.damMagic > 0) {
						attackDamage.Add(new DamageClass(eDamageType.magic, attack.damMagic * dam, 0f, 0f));
					}
					if (attack.damIce > 0) {
						attackDamage.Add(new DamageClass(eDamageType.ice, attack.damIce * dam, attack.durIce, 0f));
					}
					if (attackDamage.Count == 0) {
						attackDamage.Add(new DamageClass(eDamageType.physic, dam, 0f, 0f));
					}
					sfxPlay(eEnemySoundType.impact);
					// Only damage the player reports as taken feeds the life drain.
					float damAdd = remote.playerControl.GetHitByEnemy(this, attackDamage);
					if (damAdd > 0) {
						if (attack.lifeDrain > 0) {
							DrainLife(damAdd);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Heals a share of the damage dealt, up to lifeMax: lifeDrain 0.2 on 50 damage heals 10.
	/// </summary>
	void DrainLife(float dam) {
		life += dam * attack.lifeDrain;
		if (life > lifeMax) {
			life = lifeMax;
		}
	}
	/// <summary>
	/// Adds or replaces a timed stat change and rebuilds the stats at once. An attackRange modifier
	/// also forces a rush that ignores the flee chance.
	/// </summary>
	public void AddModOverTime(eEnemyMod modType, float modValue, float modDuration, eAuraType newAuraType = eAuraType.none) {
		// first search for a mod Over Time of the same type
		structModOverTime newMoT = new structModOverTime();
		if (modType == eEnemyMod.attackRange) {
			AI.forcedAgro = true;
			AI.state = eEnemyState.rush;
			AI.doInit = true;
		} else if (modType == eEnemyMod.lifeReg) {
			// Regeneration from modifiers is capped at 40% of the player's better
			// damMin-per-speed: melee 10/0.5 = 20 and ranged 6/1 = 6 cap it at 8 per second.
			float totalDamPlayer1hand = remote.playerControl.attack[(int)eAttackMode.melee].damMin / remote.playerControl.attack[(int)eAttackMode.melee].speed;
			float totalDamPlayer2hand = remote.playerControl.attack[(int)eAttackMode.ranged].damMin / remote.playerControl.attack[(int)eAttackMode.ranged].speed;
			modValue = Mathf.Min(modValue, Mathf.Max(totalDamPlayer1hand, totalDamPlayer2hand) * 0.4f);
		}
		newMoT.type = modType;
		newMoT.value = modValue;
		newMoT.duration = modDuration;
		newMoT.startTime = Time.time;
		newMoT.auraType = newAuraType;
		// On a same-type match, the old value is removed and the new one added, which restarts the
		// timer. The aura visuals are not changed in that case.
		for(int i = 0; i < MoT.Count; i ++) {
			if (MoT[i].type == newMoT.type) {
				// first deactivate old one
				modifier[(int)MoT[i].type] -= MoT[i].value;
				UpdateComponents();
				MoT[i] = newMoT;
				// now add new value
				modifier[(int)MoT[i].type] += MoT[i].value;
				UpdateComponents();
				return;
			}
		}

		modifier[(int)modType] += newMoT.value;
		UpdateComponents();
		MoT.Add (newMoT);
		if (newAuraType != eAuraType.none) {
			isAuraChild = true;
			if (newAuraType == eAuraType.immortal) {
				auraSphere.SetActive(true);
				auraSphere.GetComponent<Renderer>().material.SetFloat("_Offset",Random.Range(0f,1f));
			} else {
				// Aura materials are indexed by aura type minus 1. The plane is drawn at double
				// size on the carrier, whose own aura matches, and at normal size on recipients.
				auraPlane.transform.GetComponent<Renderer>().material = remote.gameControl.auraType[(int)newAuraType - 1];
				auraPlane.SetActive(true);
				if (auraType == newAuraType) {
					auraPlane.transform.localScale = new Vector3(2,2,2);
				} else {
					auraPlane.transform.localScale = new Vector3(1,1,1);
				}
				auraPlane.transform.GetComponent<textureSheet_anim>().Initialize();
			}
		}
	}
	/// <summary>
	/// Walks the list backwards so RemoveAt does not skip entries. Each expired entry removes its
	/// value from modifier, and at most one of the enraged, frozen, forced-agro or speed branches
	/// runs for it.
	/// </summary>
	void ModifyOverTime() {
		if (MoT.Count > 0) {
			for (int i = MoT.Count - 1; i >= 0; i --) {
				if (Time.time - MoT[i].startTime > MoT[i].duration) {
					modifier[(int)MoT[i].type] -= MoT[i].value;
					UpdateComponents();
					if (MoT[i].auraType != eAuraType.none) {
						isAuraChild = false;
						auraPlane.SetActive(false);
						auraSphere.SetActive(false);
					}
					if (MoT[i].type == eEnemyMod.damage && AI.enraged == true) {
						DisableBuffFX (eEnemyBuffFX.enraged);
						AI.enraged = false;
					} else if (AI.frozen == true) {
						if (MoT[i].type == eEnemyMod.speed || MoT[i].type == eEnemyMod.attackSpeed) {
							freezeMesh.SetActive(false);
							dotActive[(int)eDamageType.ice] = false;
							// The walk animation is reset to the restored speed only if the enemy
							// is currently moving.
							if (animator.GetFloat("speed") > 0) {
								animator.SetFloat("speed",movement.animSpeed);
							}
							AI.frozen = false;
						}
					} else if (AI.forcedAgro == true && MoT[i].type == eEnemyMod.attackRange) {
						AI.forcedAgro = false;
					} else {
						if (MoT[i].type == eEnemyMod.speed && animator.GetFloat("speed") > 0) {
							animator.SetFloat("speed",movement.animSpeed);
						}
					}
					MoT.RemoveAt(i);
				}
			}
		}
	}
	/// <summary>
	/// Every 0.1 s, each live DoT entry deals damage per second times the elapsed time. Poison of
	/// 30 over 3 s gives 10 per second, so a 0.1 s tick deals 1.
	/// </summary>
	void GetDamageOverTime() {
		if (AI.isAlive == false) {
			Debug.Log ("Dead Enemy got Damage over Time");
			return;
		}
		float diff = Time.time - lastDotTime;
		if (diff > dotInterval) {
			// do the Dots, poison & bleeding
			float[] dam = new float[2];
			float[] infect = new float[2];
			List<Enemy_Control>[] enemyToInfect = new List<Enemy_Control>[2];
			for (int i = 0; i < enemyToInfect.Length; i ++) {
				enemyToInfect[i] = new List<Enemy_Control>();
			}

			lastDotTime = Time.time;
			for (int i = 0; i < 2; i ++) {
				if (DoT[i].Count > 0) {
					for (int j = DoT[i].Count - 1; j >= 0; j --) {
						if (Time.time - DoT[i][j].startTime > DoT[i][j].duration) {
							DoT[i].RemoveAt(j);
						} else {
							dam[i] += DoT[i][j].damage * diff;
							// infection, nächstliegenden ausgesuchten Gegner aus dem Umkreis infizieren
							if (Random.value < DoT[i][j].infectOther / 100f) {
								if (remote.spawnControl.enemies[(int)eEnemyList.active].Count > 0) {
									if (DoT[i][j].infectOther > infect[i]) {
										infect[i] = DoT[i][j].infectOther;
									}
									foreach(Enemy_Control enemy in remote.spawnControl.enemies[(int)eEnemyList.active]) {
										if (enemy != this && enemy.dotActive[(int)eDamageType.poison] == false && Vector3.Distance(transform.position, enemy.transform.position) <= remote.playerControl.init.infectionRange && enemyToInfect[i].Contains(enemy) == false) {
											enemyToInfect[i].Add(enemy);
										}
									}
								}
							}
						}
					}
				}
			}
			List<DamageClass> damage = new List<DamageClass>();
			eDamageType type = new eDamageType();
			for (int i = 0; i < 2; i ++) {
				switch(i) {
				case 0:
					type = eDamageType.poison;
					break;
				case 1:
					type = eDamageType.bleeding;
					break;
				}
				if (dam[i] > 0) {
					// A tick below 1 point is banked in smallDoT. At 0.4 per tick, the third tick
					// applies 1.2. The queued enemies are infected only on ticks where damage is
					// applied.
					if (dam[i] < 1) {
						smallDoT[i] += dam[i];
						dam[i] = 0;
					}
					if (smallDoT[i] + dam[i] >= 1) {
						float finalDam = smallDoT[i] + dam[i];
						smallDoT[i] = 0;
						ApplyDamageToLife(new DamageClass(type, finalDam, 0f, 0f));
						if (enemyToInfect[i].Count > 0) {
							foreach(Enemy_Control foundEnemy in enemyToInfect[i]) {
								damage.Clear();
								// Infected enemies get the same damage spread over 6 s with half
								// the infect chance, so a 40% spread drops to 20% and then 10%.
								damage.Add(new DamageClass(type, finalDam, 6f, infect[i] / 2f));
								foundEnemy.GetDamage(damage);
							}
						}
					}
				} else {
					// A list that dealt nothing this tick clears its flag.
					dotActive[(int)type] = false;
				}
			}
		}
	}
	/// <summary>
	/// Sums all entries of one type. A type that is absent gives 0.
	/// </summary>
	float GetDamageByType(List<DamageClass> damageList, eDamageType type) {
		float scale = 0;
		foreach(DamageClass dam in damageList) {
			if (dam.type == type) {
				scale += dam.scale;
			}
		}
		return scale;
	}
	/// <summary>
	/// Returns the physical share before resistance. If physical, fire or ice damage is present,
	/// damage is reflected and at most one reaction is rolled, tried in order: stun, knockback,
	/// flee (normal quality only), wake from observe, hit.
	/// </summary>
	public float AttackFromPlayer(Player_Control attacker, List<DamageClass> incomingDamage, float stunChance = 0, float knockBackChance = 0, bool crit = false) {
		if (AI.isAlive == false) {
			Debug.Log ("Dead Enemy was attacked from Player");
			return 0;
		}
		float physicalDamage = GetDamageByType(incomingDamage, eDamageType.physic);
		float fireDamage = GetDamageByType(incomingDamage, eDamageType.fire);
		float iceDamage = GetDamageByType(incomingDamage, eDamageType.ice);
		if (physicalDamage + fireDamage + iceDamage > 0) {
			// damage reflection and thorns
			if (attack.damReflect > 0) {
				List<DamageClass> reflectDamage = new List<DamageClass>();
				// Reflection counts fire and ice at half: damReflect 0.1 against 20 physical and
				// 10 fire returns 2.5 physical.
				reflectDamage.Add(new DamageClass(eDamageType.physic, attack.damReflect * (physicalDamage + fireDamage * 0.5f + iceDamage * 0.5f), 0f, 0f));
				if (attacker != null && attacker.life > 0) {
					attacker.GetDamage(reflectDamage, attack.mode);
				}
			}
			// stun & knockback damage
			if (AI.state != eEnemyState.stunned &&
			    AI.state != eEnemyState.knockBack) {
				// The attack's percent chance is scaled by this monster's state chance: 20% stun
				// against a state chance of 0.5 gives 10%.
				if (Random.value < (stunChance / 100f) * state[(int)eEnemyState.stunned].chance) {
					AI.state = eEnemyState.stunned;
					AI.doInit = true;
				} else if (Random.value < (knockBackChance / 100f) * state[(int)eEnemyState.knockBack].chance) {
					AI.state = eEnemyState.knockBack;
					AI.doInit = true;
				} else if (AI.state != eEnemyState.flee && AI.forcedAgro == false && Random.value < state[(int)eEnemyState.flee].chance && quality == eEnemyQualityType.normal) {
					AI.state = eEnemyState.flee;
					AI.doInit = true;
				} else if (AI.state == eEnemyState.observe) {
					AI.state = eEnemyState.goAgressive;
					AI.doInit = true;
				} else if (AI.state != eEnemyState.hit && Random.value < state[(int)eEnemyState.hit].chance) {
					AI.state = eEnemyState.hit;
					AI.doInit = true;
				}
			}
		}
		GetDamage(incomingDamage, crit);
		return physicalDamage;
	}
	void AlertBuddies() {
		// One roll decides the whole alert. On success, every other living active enemy within
		// alertRange that is observing switches to goAgressive.
		if (AI.alertRange > 0 && Random.value < AI.alertChance) {
			for (int i = 0; i < remote.spawnControl.enemies[(int)eEnemyList.active].Count; i++) {
				Enemy_Control enemy = remote.spawnControl.enemies[(int)eEnemyList.active][i];
				if (enemy != null && enemy != this && enemy.AI.isAlive == true) {
					if (Vector3.Distance(transform.position, enemy.transform.position) <= AI.alertRange) {
						if (enemy.AI.state == eEnemyState.observe) {
							enemy.AI.state = eEnemyState.goAgressive;
							enemy.AI.doInit = true;
						}
					}
				} else if (enemy.AI.isAlive == false) {
					Debug.Log("Dead Enemy was selected as Buddy");
				}
			}
		}
	}
	/// <summary>
	/// Damage is doubled while fleeing or enraged, then reduced by resistance. Physical, fire and
	/// magic apply at once; poison and bleeding become DoT entries; ice applies at once and may
	/// also freeze.
	/// </summary>
	public void GetDamage(List<DamageClass> incomingDamage, bool crit = false) {
		if (AI.isAlive == false) {
			Debug.Log ("Dead Enemy got Damage");
			return;
		}
		foreach(DamageClass dam in incomingDamage) {
			int scale = 1;
			if (AI.state == eEnemyState.flee || AI.enraged == true) {
				scale = 2;
			}
			float finalDam = dam.scale * scale;
			finalDam -= resist[(int)dam.type].strength * finalDam;
			if (finalDam > 0f) {
				switch(dam.type) {
				case eDamageType.physic:
				case eDamageType.fire:
				case eDamageType.magic:
					ApplyDamageToLife(new DamageClass(dam.type, finalDam, 0f, 0f), false, crit);
					break;
				case eDamageType.poison:
				case eDamageType.bleeding:
					DoTClass newDot = new DoTClass();
					newDot.type = dam.type;
					newDot.startTime = Time.time;
					newDot.duration = dam.duration;
					// The DoT rate spreads the whole amount over its duration: 30 over 3 s is 10
					// per second.
					newDot.damage = finalDam / newDot.duration;
					newDot.infectOther = dam.infectOther;
					if (newDot.type == eDamageType.poison) {
						DoT[0].Add(newDot);
					} else if (newDot.type == eDamageType.bleeding) {
						DoT[1].Add(newDot);
					}
					dotActive[(int)dam.type] = true;
					break;
				case eDamageType.ice:
					ApplyDamageToLife(new DamageClass(dam.type, finalDam, 0f, 0f), false, crit);
					if (Random.value < state[(int)eEnemyState.freeze].chance) {
						freezeMesh.SetActive(true);
						dotActive[(int)eDamageType.ice] = true;
						// Freezing raises attackSpeed by 0.3, making the wind-up 1.3 times longer,
						// and lowers speed by 0.3, so movement and animation run at 0.7.
						AddModOverTime(eEnemyMod.attackSpeed, 0.3f, dam.duration);
						AddModOverTime(eEnemyMod.speed, -0.3f, dam.duration);
						AI.frozen = true;
					}
					break;
				}
			} else {
				// Fully resisted damage is still routed through here so an observing enemy ready
				// to fight wakes up. The zero amount then returns before any message.
				ApplyDamageToLife(new DamageClass(eDamageType.physic, 0f, 0f, 0f));// showing that dammage was procced with 0
			}
		}
	}
	/// <summary>
	/// Any damage wakes an observing enemy that is ready to fight. Splinter hits may also trigger
	/// the hit state. Amounts below 1 are banked and applied together once they reach 1.
	/// </summary>
	public void ApplyDamageToLife(DamageClass damage, bool fromSplinter = false, bool crit = false) {
		if (AI.isAlive == false) {
			return;
		}
		if (AI.state == eEnemyState.observe && AI.readyToFight == true) {
			AI.state = eEnemyState.goAgressive;
			AI.doInit = true;
		}
		if (damage.scale == 0) { // prevents damage over time from showing unnesecarry messages, ant the alle inf systems streaming while player is healing after a battle and monster suffers from lethal DoT's
			return;
		}
		if (fromSplinter == true) {
			if (AI.state != eEnemyState.stunned && 
			    AI.state != eEnemyState.knockBack && 
			    AI.state != eEnemyState.hit && 
			    AI.state != eEnemyState.flee && 
			    Random.value < state[(int)eEnemyState.hit].chance) {
				AI.state = eEnemyState.hit;
				AI.doInit = true;
			}
		}
		float finalDam = damage.scale;
		if (finalDam < 1) {
			saveSmallDamage += finalDam;
			finalDam = 0;
		}
		if (finalDam + saveSmallDamage >= 1) {
			finalDam += saveSmallDamage;
			saveSmallDamage = 0;
			// Stats count only the life actually removed: 12 damage against 5 remaining life
			// records 5. The ranged or melee bucket follows the player's current attack mode.
			if (remote.playerControl.AI.attackMode == eAttackMode.ranged) {
				remote.gameControl.arcade.damTotalRanged += Mathf.Clamp(finalDam,0,life);
				remote.gameControl.dungeon.stats.damageOutRanged += Mathf.Clamp(finalDam,0,life);
			} else {
				remote.gameControl.arcade.damTotalMelee += Mathf.Clamp(finalDam,0,life);
				remote.gameControl.dungeon.stats.damageOutMelee += Mathf.Clamp(finalDam,0,life);
			}
			remote.gameControl.InitDamageMessage(transform.position,new DamageClass(damage.type,finalDam,0,0), crit);
			life -= finalDam;
			if (life <= 0) {
				life = 0;
				Kill ();
			}
		}
	}
	/// <summary>
	/// The particle system is started only if it is not already playing, while the buff sound
	/// restarts every time.
	/// </summary>
	void EnableBuffFX(eEnemyBuffFX type) {
		if (buffFX[(int)type].isPlaying == false) {
			buffFX[(int)type].Play();
		}
		audioBuffSFX.clip = sfxBuff[(int)type];
		audioBuffSFX.Play();
	}
	void DisableBuffFX(eEnemyBuffFX type) {
		buffFX[(int)type].Stop();
	}
	/// <summary>
	/// A resurrect caster reacts only after its interval has passed, to a corpse not flagged
	/// resurrected, after a successful chance roll and with sight of the corpse. It snapshots the
	/// corpse's data before the corpse is destroyed.
	/// </summary>
	public void OtherEnemyDied(Enemy_Control enemyDied) {
		switch(skill.type) {
		case eEnemySkillType.resurrect:
			if (Time.time - skill.lastCall > skill.resurrectInterval &&
			    enemyDied.resurrected == false && 
			    Random.value < skill.resurrectChance &&
			    CheckLineOfSight(enemyDied.transform.position) == true) {
				skill.lastCall = Time.time;
				skill.resurrectMonPos = enemyDied.transform.position;
				skill.resurrectMonClass = enemyDied.monClass;
				skill.resurrectMonLvl = enemyDied.lvl;
				skill.resurrectMonQuality = enemyDied.quality;
				AI.state = eEnemyState.skill;
				AI.doInit = true;
			}
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Marks the enemy dead, hides it, releases its tile and drops loot. deathStartTime starts the
	/// 2-second wait in Update before the body sinks.
	/// </summary>
	public void Kill() {
		AI.isAlive = false;
		Select (false);
		remote.spawnControl.EnemyDied(this);
		if (specialEffectDeath != null) {
			specialEffectDeath.SetActive(true);
			specialEffectDeath.GetComponent<SpecialEffect>().StartEffect();
		}
		remote.gameControl.PushSkillBoost(quality);
		goBuffFX.SetActive(false);
		visuals.SetActive(false);
		GetComponent<Collider>().enabled = false; // prevents divine strike and createFire hitting unintentionally
		auraPlane.SetActive(false);
		auraSphere.SetActive(false);
		ClearTile(movement.tile);
		animator.SetTrigger("dead");
		sfxPlay(eEnemySoundType.die);
		deathStartTime = Time.time; // for the timer to sink-away
		remote.lootControl.DropLoot(TCtype, lvl, transform.position);
		remote.playerControl.EnemyDied(this);
	}
	/// <summary>
	/// Shows or hides the model parts together. Aura visuals follow only for this enemy's own aura,
	/// with the sphere for immortal and the plane otherwise. Hiding also removes the outline.
	/// </summary>
	void UpdateVisibility(bool isActive) {
		AI.isVisible = isActive;
		mesh.SetActive(isActive);
		rig.SetActive(isActive);
		visuals.SetActive(isActive);
		if (isActive == false) {
			outline.SetActive(false);
		}
		if (auraType != eAuraType.none) {
			if (auraType == eAuraType.immortal) {
				auraSphere.SetActive(isActive);
			} else {
				auraPlane.SetActive(isActive);
			}
		}
	}
	bool CheckLineOfSight(Vector3 target) {
		// Only colliders on layer 9 block sight. A clear line also refreshes lastTimeLoS, so
		// checks toward bait or other enemies keep the enemy awake too.
		if (Physics.Linecast(transform.position + vec3Lift05, target + vec3Lift05, 1<<9) == false) {
			AI.lastTimeLoS = Time.time;
			return true;
		}
		return false;
	}
	/// <summary>
	/// The goal lies maxDistance away from fromPos, in the direction from fromPos through this
	/// enemy. The tile line check limits it using the distance cut to a whole number of tiles (4.7
	/// becomes 4).
	/// </summary>
	Vector3 getKnockBackPos(Vector3 fromPos, float maxDistance) {
		Vector3 goal = transform.position + (maxDistance * (transform.position - fromPos).normalized);
		return Dungeon_Control.Tile2Pos(remote.dungeonControl.checkLinearTileDistance(movement.tile, Dungeon_Control.Pos2Tile(goal),(int)maxDistance), true);
	}
	/// <summary>
	/// The goal lies maxDistance toward goalPos, which can be past it, and is limited by the same
	/// tile line check.
	/// </summary>
	Vector3 getRammingPos(Vector3 goalPos, float maxDistance) {
		Vector3 toPos = transform.position + (maxDistance * (goalPos - transform.position).normalized);
		return Dungeon_Control.Tile2Pos(remote.dungeonControl.checkLinearTileDistance(movement.tile, Dungeon_Control.Pos2Tile(toPos),(int)maxDistance), true);
	}
	/// <summary>
	/// Non-ranged enemies always flee 8 units. Ranged ones use the distance passed in.
	/// </summary>
	Vector3 getFleePos(Vector3 fromPos, float maxDistance) {
		if (attack.mode != eEnemyAttackMode.ranged) {
			maxDistance = 8;
		}
		Vector3 goal = transform.position + (maxDistance * (transform.position - fromPos).normalized);
		return Dungeon_Control.Tile2Pos(remote.dungeonControl.checkLinearTileDistance(movement.tile, Dungeon_Control.Pos2Tile(goal),(int)maxDistance), true);
	}
	/// <summary>
	/// Regeneration is per second scaled by this enemy's deltaTime, paused while stunned and capped
	/// at lifeMax.
	/// </summary>
	void LifeRegeneration() {
		if (life < lifeMax && lifeReg > 0 && AI.state != eEnemyState.stunned) {
			life += lifeReg * deltaTime;
			if (life > lifeMax) {
				life = lifeMax;
			}
		}
	}

	/// <summary>
	/// Footsteps are played only while the player is within visibleRange.
	/// </summary>
	public void eventFootStep() {
		if (distanceToPlayer < AI.visibleRange) {
			sfxPlay(eEnemySoundType.step);
		}
	}
	/// <summary>
	/// Picks a random clip of the type. Sounds that share a speaker type cut each other off because
	/// they use one AudioSource, and a type with no clips stays silent.
	/// </summary>
	void sfxPlay(eEnemySoundType soundType) {
		// audioSources are one per type & NPC, not one source for each sound!
		if (soundClip[(int)soundType].clip.Length > 0) {
			int speakerType = (int)soundClip[(int)soundType].speakerType;
			soundPlayer[speakerType].speaker.clip = soundClip[(int)soundType].clip[Random.Range(0, soundClip[(int)soundType].clip.Length)];
			soundPlayer[speakerType].speaker.Play();
		}
	}
	/// <summary>
	/// Rebuilds live stats from init and modifier. Damage: a base of 10 with the damage modifier at
	/// 1.5 gives 15. An element the monster lacks takes the modifier itself as its multiplier once
	/// above 1, so a fire aura of 0.5 gives damFire 1.5.
	/// </summary>
	void UpdateComponents() {
		attack.damMax = init.damMax * modifier[(int)eEnemyMod.damage];
		attack.damMin = init.damMin * modifier[(int)eEnemyMod.damage];
		if (modifier[(int)eEnemyMod.damIce] > 1 && init.damIce == 0) {
			attack.damIce = modifier[(int)eEnemyMod.damIce];
		} else {
			attack.damIce = init.damIce * modifier[(int)eEnemyMod.damIce];
		}
		if (modifier[(int)eEnemyMod.damFire] > 1 && init.damFire == 0) {
			attack.damFire = modifier[(int)eEnemyMod.damFire];
		} else {
			attack.damFire = init.damFire * modifier[(int)eEnemyMod.damFire];
		}
		attack.damBleeding = init.damBleeding * modifier[(int)eEnemyMod.damBleeding];
		if (modifier[(int)eEnemyMod.damPoison] > 1 && init.damPoison == 0) {
			attack.damPoison = modifier[(int)eEnemyMod.damPoison];
		} else {
			attack.damPoison = init.damPoison * modifier[(int)eEnemyMod.damPoison];
		}
		if (modifier[(int)eEnemyMod.damMagic] > 1 && init.damMagic == 0) {
			attack.damMagic = modifier[(int)eEnemyMod.damMagic];
		} else {
			attack.damMagic = init.damMagic * modifier[(int)eEnemyMod.damMagic];
		}
		attack.rating = (int)(init.attackRating * modifier[(int)eEnemyMod.attackRating]);
		attack.speed = init.attackSpeed * modifier[(int)eEnemyMod.attackSpeed];
		if (attack.speed < 0.2f) {
			attack.speed = 0.2f;
		}
		defense.rating = (int)(init.defense * modifier[(int)eEnemyMod.defense]);
		// With no base block chance, any change turns into a percent: a ctB modifier of 31 gives
		// 0.31 before the cap.
		if (modifier[(int)eEnemyMod.ctB] != 1 && init.CtB == 0) {
			defense.toBlock = 0.01f * modifier[(int)eEnemyMod.ctB];
		} else {
			defense.toBlock = init.CtB * modifier[(int)eEnemyMod.ctB];
		}
		if (auraType == eAuraType.immortal && defense.toBlock > 0.75f) {
			defense.toBlock = 0.75f;
		} else if (defense.toBlock > 0.35f) {
			defense.toBlock = 0.35f;
		}
		movement.rushSpeed = init.rushSpeed * modifier[(int)eEnemyMod.speed];
		movement.animSpeed = modifier[(int)eEnemyMod.speed];
		AI.agroRange = init.agroRange * modifier[(int)eEnemyMod.agroRange];
		// agroRange and attack range never drop below 1, even under negative modifiers.
		if (AI.agroRange < 1) {
			AI.agroRange = 1;
		}
		attack.range = init.attackRange * modifier[(int)eEnemyMod.attackRange];
		if (attack.range < 1) {
			attack.range = 1;
		}
		lifeReg = init.lifeReg + modifier[(int)eEnemyMod.lifeReg];
		// With no base reflect, thorns become 0.1 times the modifier: a thorns value of 1 makes
		// the modifier 2 and reflection 0.2.
		if (modifier[(int)eEnemyMod.thorns] != 1 && init.damageReflect == 0) {
			attack.damReflect = 0.1f * modifier[(int)eEnemyMod.thorns];
		} else {
			attack.damReflect = init.damageReflect * modifier[(int)eEnemyMod.thorns];
		}
	}
	/// <summary>
	/// Shows the debug sphere colored for the list type, only when the enemy-list view is enabled.
	/// </summary>
	public void SetDebugSphere(eEnemyList type, bool active = true) {
		if (remote.gameControl.showEnemyList == true) {
				debugSphere.SetActive(active);
				debugSphere.GetComponent<Renderer>().material = remote.gameControl.debugMat[(int)type];
		}
	}
	/// <summary>
	/// Must run once before the first Update, with monClass already set. Prefab values in init,
	/// lifeMax, xp, attack rating and defense act as per-prefab factors that are multiplied by
	/// monClass and quality values here. The final UpdateComponents builds the live stats.
	/// </summary>
	public void Initialize(Player_Control mainPlayer, missileControl refMisControl, EnemyQualityClass qualityScale) {
		remote.playerControl = mainPlayer;
		remote.missControl = refMisControl;
		remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		remote.gameControl = InstanceFinder.Find<Game_Control>();
		remote.spawnControl = InstanceFinder.Find<Spawn_Control>();
		remote.lootControl = InstanceFinder.Find<floorLoot>();
		remote.grenadeControl = InstanceFinder.Find<Grenade_Control>();
		animator = GetComponent<Animator>();
		animator.SetFloat("speed",0);
		animator.SetFloat("walkType",0);

		// Multiplier entries start at 1; the lifeReg entry starts at 0 because it is added.
		modifier = new float[System.Enum.GetNames(typeof(eEnemyMod)).Length];
		for(int i = 0; i < modifier.Length; i ++) {
			if (i == (int)eEnemyMod.lifeReg) {
				modifier[i] = 0;
			} else {
				modifier[i] = 1;
			}
		}
		MoT = new List<structModOverTime>();

		// Sound Setup
		soundPlayer = new SoundPlayer[System.Enum.GetNames(typeof(eEnemySpeakerType)).Length];
		// Adds one AudioSource per speaker type, shared by all sounds of that type.
		for (int i = 0; i < System.Enum.GetNames(typeof(eEnemySpeakerType)).Length; i ++) {
			soundPlayer[i].speakerType = (eEnemySpeakerType)i;
			soundPlayer[i].speaker = gameObject.AddComponent<AudioSource>();
			remote.gameControl.SetupAudioSource(soundPlayer[i].speaker, eAudioMixerType.Action, true);
		}
		soundClip = new SoundClip[System.Enum.GetNames(typeof(eEnemySoundType)).Length];
		for (int i = 0;i < System.Enum.GetNames(typeof(eEnemySoundType)).Length; i ++) {
			soundClip[i].soundType = (eEnemySoundType)i;
			soundClip[i].speakerType = monClass.soundClip[i].speakerType;
			soundClip[i].clip = monClass.soundClip[i].clip;
		}
		audioBuffSFX = gameObject.AddComponent<AudioSource>();
		remote.gameControl.SetupAudioSource(audioBuffSFX, eAudioMixerType.Action, true);
		sfxBuff = remote.spawnControl.buffSFX;

		movement.path = new List<Vector2Int>();
		movement.AStarDepth = monClass.AStarDepth;
		movement.tile = Dungeon_Control.Pos2Tile(transform.position);
		// The sector comes from the spawn tile, and the enemy is parented under that sector's
		// LOGIC object.
		movement.sectorNow = remote.dungeonControl.tileMap[movement.tile.x,movement.tile.y].sector;
		movement.sectorLast = movement.sectorNow;
		transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;

		gameCam = remote.gameControl.gameCam.GetComponent<Camera>();
		// Finds the child parts by tag. A pivot tag makes it spawn a random weapon or shield from
		// monClass at that pivot.
		Transform[] childs = GetComponentsInChildren<Transform>();
		foreach(Transform child in childs) {
			switch(child.tag) {
			case "specialEffectDeath":
				specialEffectDeath = child.gameObject;
				specialEffectDeath.SetActive(false);
				break;	
			case "outline":
				outline = child.gameObject;
				outline.transform.GetComponent<Renderer>().material.SetColor("_Color", qualityScale.outlineColor);
				outline.SetActive(false);
				break;
			case "fxFreeze":
				freezeMesh = child.gameObject;
				freezeMesh.SetActive(false);
				break;
			case "visuals":
				visuals = child.gameObject;
				break;
			case "rig":
				rig = child.gameObject;
				break;
			case "mesh":
				mesh = child.gameObject;
				break;
			case "pivot1Hand":
				GameObject obj = Instantiate(monClass.item1Hand[Random.Range(0, monClass.item1Hand.Length)]);
				obj.transform.parent = child.transform;
				obj.transform.position = child.position;
				obj.transform.rotation = child.rotation;
				break;
			case "pivotShield":
				GameObject shield = Instantiate(monClass.itemShield[Random.Range(0, monClass.itemShield.Length)]);
				shield.transform.parent = child.transform;
				shield.transform.position = child.position;
				shield.transform.rotation = child.rotation;
				break;
			case "auraPlane":
				auraPlane = child.gameObject;
				auraPlane.SetActive(false);
				break;
			case "fxSphere":
				auraSphere = child.gameObject;
				auraSphere.SetActive(false);
				break;
			case "debugSphere":
				debugSphere = child.gameObject;
				debugSphere.SetActive(false);
				break;
			case "pivotBuffFX":
				goBuffFX = child.gameObject;
				break;
			default:
				break;
			}
		}
		// One buff effect instance per spawn-control prefab, indexed by eEnemyBuffFX, placed at
		// the buff pivot.
		goBuff = new GameObject[remote.spawnControl.buffFX.Length];
		buffFX = new ParticleSystem[remote.spawnControl.buffFX.Length];
		for (int i = 0; i < remote.spawnControl.buffFX.Length; i ++) {
			goBuff[i] = Instantiate(remote.spawnControl.buffFX[i]);
			goBuff[i].transform.parent = goBuffFX.transform;
			goBuff[i].transform.localPosition = Vector3.zero;
			buffFX[i] = goBuff[i].transform.GetComponent<ParticleSystem>();
		}

		difMat = new List<Material>();
		// Renderer.materials returns this renderer's own material instances, so the shader and
		// color changes below affect only this enemy.
		Material[] materials = mesh.GetComponent<Renderer>().materials;
		foreach(Material mat in materials) {
			if (mat.shader.name == "shader/enemy_dif") {
				difMat.Add(mat);
			}
			if (mat.name == "outline") {
				mat.SetColor("_Color", qualityScale.outlineColor);
			}
		}
		// Champions and rares get the quality effect shader and are scaled 1.2 times taller.
		if (quality == eEnemyQualityType.champion || quality == eEnemyQualityType.rare) {
			foreach(Material mat in difMat) {
				mat.shader = qualityScale.fxShader;
				mat.SetColor("_fxColor", qualityScale.fxColor);
				mat.SetFloat("_fxStrength", qualityScale.fxStrength);
			}
			transform.localScale = new Vector3(1,1.2f,1);
		}
		if (string.IsNullOrEmpty(nameID)) {
			nameID = monClass.NameID;
		}
		xp = (int)(xp * monClass.experience);
		xp = (int)(xp * qualityScale.experience);
		// A prefab life of 100, a monster range of 0.9 to 1.1 and quality life 2 give 180 to 220,
		// and the enemy starts at full life.
		lifeMax *= Random.Range(monClass.lifeMin, monClass.lifeMax);
		lifeMax *= qualityScale.life;
		life = lifeMax;

		init.lifeReg = monClass.lifeReg + qualityScale.regeneration;

		dotActive = new bool[System.Enum.GetNames(typeof(eDamageType)).Length];
		init.rushSpeed = monClass.rushSpeed * Random.Range(0.9f,1.1f);
		init.rushSpeed *= qualityScale.rushSpeed;
		movement.animSpeed = 1;
		attack.mode = monClass.attackMode;
		attack.grenadeType = monClass.grenadeType;
		attack.grenadeEffectRadiusMin = monClass.grenadeEffectRadiusMin;
		attack.grenadeEffectRadiusMax = monClass.grenadeEffectRadiusMax;
		init.damMin *= monClass.damMin;
		init.damMin *= qualityScale.damage;
		// damMin is kept at 1 or more, and damMax is never below damMin.
		if (init.damMin < 1) {
			init.damMin = 1;
		}
		init.damMax *= monClass.damMax;
		init.damMax *= qualityScale.damage;
		if (init.damMax < init.damMin) {
			init.damMax = init.damMin;
		}
		attack.CtC = monClass.CtC + qualityScale.chanceToCrit;
		init.attackRating = (int)(monClass.attRating * init.attackRating);
		init.attackRating = (int)(init.attackRating * qualityScale.attackRating);
		init.attackRange = monClass.attRange;
		init.attackSpeed = monClass.attSpeed;
		init.attackSpeed *= qualityScale.attackSpeed;
		attack.rate = monClass.attFrequency;
		attack.rate *= qualityScale.attackRate;
		attack.lifeDrain = monClass.lifeDrain;
		init.damFire = monClass.damFire;
		attack.durFire = monClass.durFire;
		init.damIce = monClass.damIce;
		attack.durIce = monClass.durIce;
		init.damPoison = monClass.damPoison;
		attack.durPoison = monClass.durPoison;
		init.damBleeding = monClass.damBleeding;
		attack.durBleeding = monClass.durBleeding;
		init.damMagic = monClass.damMagic;
		attack.durMagic = monClass.durMagic;
		attack.damDeath = monClass.damDeath;
		init.damageReflect = monClass.damReflect;
		DoT = new List<DoTClass>[2];
		DoT[0] = new List<DoTClass>();
		DoT[1] = new List<DoTClass>();
		smallDoT = new float[2];
		dotInterval = 0.1f;
		init.defense = (int)(monClass.defenseRating * init.defense);
		init.defense = (int)(init.defense * qualityScale.defenseRating);
		init.CtB = monClass.toBlock + qualityScale.chanceToBlock;
		defense.damDec = monClass.damDecrease;

		resist = monClass.resist;
		// Copies the per-state timings from monClass. The attack delay is then replaced by the
		// attack rate, and quality entries multiply chosen state chances.
		state = new StateMachine[System.Enum.GetNames(typeof(eEnemyState)).Length];
		for(int i = 0; i < System.Enum.GetNames(typeof(eEnemyState)).Length; i ++) {
			state[i].stateType = (eEnemyState)i;
			state[i].defaultDuration = monClass.state[i].duration;
			state[i].delay = monClass.state[i].delay;
			state[i].chance = monClass.state[i].chance;
		}
		state[(int)eEnemyState.attack].delay = attack.rate;
		if (qualityScale.enemyState != null) {
			if (qualityScale.enemyState.Length > 0) {
				for(int i = 0; i < qualityScale.enemyState.Length; i ++) {
					state[(int)qualityScale.enemyState[i].state].chance *= qualityScale.enemyState[i].multiplier;
				}
			}
		}
		skill.resurrectChance = monClass.skill.resurrectChance + qualityScale.resurrectAbilityAdd;
		skill.resurrectInterval = monClass.skill.resurrectInterval;
		skill.type = monClass.skill.type;
		AI.isAlive = true;
		AI.visibleRange = monClass.AI.visibleRange;
		AI.spotRange = monClass.AI.spotRange * qualityScale.spotRange;
		AI.chanceToSpot = monClass.AI.chanceToSpot * qualityScale.chanceToSpot;
		init.agroRange = monClass.AI.agroRange * qualityScale.agroRange;
		AI.agroDuration = monClass.AI.agroDuration * qualityScale.agroDuration;
		AI.spotInterval = monClass.AI.spotInterval;
		AI.rushRange = monClass.AI.rushRange * qualityScale.rushRange;
		AI.firstAgro = true;
		AI.state = eEnemyState.observe;
		// Any resurrect chance makes the enemy listen for deaths, so it can react to dying enemies
		// even if its class does not ask for it.
		if (monClass.AI.listenToOtherDied == true || skill.resurrectChance > 0) {
			AI.listenToOtherDied = true;
		}
		AI.alertRange = monClass.AI.alertRange;
		AI.alertChance = monClass.AI.alertChance * qualityScale.alertChance;
		// The enemy starts hidden; Update shows it once it is active, targetable and in sight.
		UpdateVisibility(false);
		UpdateComponents();
	}

	/// <summary>
	/// Maps the aura type to the stat it changes. heal uses the additive regeneration entry and
	/// immortal uses block chance. The first pulse follows 2 seconds later.
	/// </summary>
	public void InitAura(eAuraType type, float value, float range) {
		auraValue = value;
		auraRange = range;
		switch(type) {
		case eAuraType.heal:
			auraMod = eEnemyMod.lifeReg;
			break;
		case eAuraType.damage: 
			auraMod = eEnemyMod.damage;
			break;
		case eAuraType.defense:
			auraMod = eEnemyMod.defense;
			break;
		case eAuraType.speed:
			auraMod = eEnemyMod.speed;
			break;
		case eAuraType.fire:
			auraMod = eEnemyMod.damFire;
			break;
		case eAuraType.ice:
			auraMod = eEnemyMod.damIce;
			break;
		case eAuraType.poison:
			auraMod = eEnemyMod.damPoison;
			break;
		case eAuraType.immortal:
			auraMod = eEnemyMod.ctB;
			break;
		case eAuraType.thorns:
			auraMod = eEnemyMod.thorns;
			break;
		}
		auraLastTime = Time.time;
		auraSphere.GetComponent<Renderer>().material.SetFloat("_Offset",Random.Range(0f,1f));
	}
	/// <summary>
	/// Ascending comparers for List.Sort: the nearest, lowest-life or lowest-weight enemy comes
	/// first.
	/// </summary>
	public static int CompareAIDist (Enemy_Control a, Enemy_Control b) {
		return a.distanceToPlayer.CompareTo(b.distanceToPlayer);
	}
	/// <summary>
	/// Ties in distance go to the enemy with less life.
	/// </summary>
	public static int CompareAIDistHP (Enemy_Control a, Enemy_Control b) {
		int first = a.distanceToPlayer.CompareTo(b.distanceToPlayer);
		if (first == 0) {
			return a.life.CompareTo(b.life);
		}
		return first;
	}
	public static int CompareAILife (Enemy_Control a, Enemy_Control b) {
		return a.life.CompareTo(b.life);
	}
	public static int CompareWeight (Enemy_Control a, Enemy_Control b) {
		return a.sortWeight.CompareTo(b.sortWeight);
	}
	/// <summary>
	/// Shared controllers looked up in Initialize and used by every other method.
	/// </summary>
	private struct RemoteScript {
		public Player_Control playerControl;
		public Game_Control gameControl;
		public missileControl missControl;
		public Dungeon_Control dungeonControl;
		public Spawn_Control spawnControl;
		public floorLoot lootControl;
		public Grenade_Control grenadeControl;
	}
	private struct SoundPlayer {
		public eEnemySpeakerType speakerType;
		public AudioSource speaker;
	}
	private struct SoundClip {
		public eEnemySoundType soundType;
		public eEnemySpeakerType speakerType;
		public AudioClip[] clip;
	}
}
