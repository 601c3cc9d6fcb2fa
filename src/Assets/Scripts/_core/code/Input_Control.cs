/*
 * Turns each frame's touches or mouse clicks into player movement, attacks, skill casts and GUI
 * openings, and on non-touch devices also reads a few keys. Initialize must run before Update,
 * since Update reads gameControl, the cached controllers and the skill arrays it creates. Each
 * frame Update first keeps presses already held alive, using stored finger IDs for the floor,
 * joystick and five skill buttons. It then raycasts at most one new press and dispatches it by the
 * hit layer and collider name. The pressed flags are shared between those two phases, and the
 * floor and joystick presses each block the other from starting.
 */
using UnityEngine;
using System.Collections.Generic;

public class Input_Control : MonoBehaviour {
	#region Member
	public Texture2D texPortalActive;
	public Texture2D texPortalReload;
	//private
	private GUI_Inventory inventoryControl;
	public Player_Control playerControl;
	private trade_control tradeControl;
	private Game_Control gameControl;
	private Camera gameCam;
	public GameObject joystickCol;
	public GameObject joystickButton;
	private Vector2 mousePosGUI;
	private Vector3 mousePosWorld;
	private Skillbutton_Control skillButtonControl;
	private GUI_Skilltree skillTreeControl;
	private GUI_shop shopControl;
	public bool floorColPressed = false;
	public bool joystickColPressed = false;
	public bool[] skillButtonPressed;
	private Vector2 oldJoystickPos;
	private Vector2 joystickPos;
	private Vector2 joystickOrigin;
	public bool backFromAttack = false;
	public bool waitForBackFromAttack = false;
	private int fingerIDjoystick;
	private int fingerIDfloorCol;
	private int[] fingerIDskillButton;
	public int joystickSensitivity;
	public float joystickAngle;
	private Ray ray;
	private RaycastHit hit;
	//cache
	private int layerMask;
	private int layerMaskFloor;

	public bool waitMouseUp = false;
	public float TeleportLastTime = 0;
	public bool TeleportReady;
	public GameObject goButtonPortal;
	private Material matControlPortal;
	private KeyCode[] scanKey;
	#endregion

	#region DB/Shared variables
	private static Dictionary<string,int> nr;
	#endregion	

	#region mono function
	void Awake() {
		this.scanKey = new KeyCode[] { KeyCode.Space, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.F1, KeyCode.Escape, };
	}
	#endregion

	#region public functions	
	public void Initialize() {
		this.matControlPortal = goButtonPortal.GetComponent<Renderer>().material;
		gameControl = InstanceFinder.Find<Game_Control>();
		gameCam = gameControl.gameCam.GetComponent<Camera>();
		if (gameControl.HUD.transform.localPosition != Vector3.zero) {
			gameControl.HUD.transform.localPosition = Vector3.zero;
			// The joystick origin is measured with the HUD at zero; when the HUD is offset it is
			// moved to zero for the measurement and then placed at (0,10,0).
			joystickOrigin = gameCam.WorldToScreenPoint(joystickCol.transform.position);
			gameControl.HUD.transform.localPosition = new Vector3(0,10,0);
		}
		else {
			joystickOrigin = gameCam.WorldToScreenPoint(joystickCol.transform.position);
		}
		playerControl = InstanceFinder.Find<Player_Control>();
		skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		tradeControl = InstanceFinder.Find<trade_control>();
		skillTreeControl = InstanceFinder.Find<GUI_Skilltree>();
		shopControl = InstanceFinder.Find<GUI_shop>();
		// The mask combines exactly the layers that Update's raycast switch handles: 8, 10, 11,
		// 13, 15 and 17.
		layerMask = (1<<13) | (1<<8) | (1<<10) | (1<<11) | (1<<15) | (1<<17);
		layerMaskFloor = (1 << 8);

		this.TeleportReady = true;
		this.matControlPortal.mainTexture = this.texPortalActive;
		this.matControlPortal.SetFloat("_vOffset", 0);

		// Five slots, matching SkillButton00 to SkillButton04 and the keys Alpha1 to Alpha5, each
		// pairing a held flag with the finger that pressed it.
		this.skillButtonPressed = new bool[5];
		this.fingerIDskillButton = new int[5];
	}
	#endregion	

	#region local functions
	/// <summary>
	/// Space drinks a potion, Alpha1 to Alpha5 start skills 0 to 4, and Escape opens options unless
	/// the joystick is held; other keys do nothing.
	/// </summary>
	private void ExecKeyInput(KeyCode newKey) {
		switch (newKey) {
			case KeyCode.Space:this.playerControl.DrinkPotion(false); break;

			case KeyCode.Alpha1:this.skillButtonControl.InitSkillStart(0);break;
			case KeyCode.Alpha2:this.skillButtonControl.InitSkillStart(1);break;
			case KeyCode.Alpha3:this.skillButtonControl.InitSkillStart(2);break;
			case KeyCode.Alpha4:this.skillButtonControl.InitSkillStart(3);break;
			case KeyCode.Alpha5:this.skillButtonControl.InitSkillStart(4);break;
			case KeyCode.Escape:if(!this.joystickColPressed)this.gameControl.setGUI(eGuiMode.options,true);break;
		}
	}
	private void FloorColRelease() {
		this.floorColPressed = false;
		// Releasing the floor press also resets the player's auto-targeting weights to med and
		// min.
		this.playerControl.AdjustAutoTargeting(eTargetingWeight.med, eTargetingWeight.min);
	}
	/// <summary>
	/// Called every frame while the floor is held, so the walk target follows the pointer. The ray
	/// runs from the camera position along the pointer direction for at most 50 units against the
	/// floor layer only; a miss leaves the current target unchanged.
	/// </summary>
	private void FloorColStay(Ray newRay) {
		if (Physics.Raycast(this.gameCam.transform.position,newRay.direction, out this.hit,50,this.layerMaskFloor)) {
			Player_Control.strQueuedTarget target = new Player_Control.strQueuedTarget();
			target.type = eQueuedTargetType.position;
			target.pos = Dungeon_Control.Pos2Tile(this.hit.point);
			this.playerControl.userGotoTarget(target);
		}
	}
	private void JoystickColRelease() {
		this.waitForBackFromAttack = false;
		this.joystickColPressed = false;
		// Walking is stopped only in the walk state, so releasing the joystick during an attack
		// leaves the attack running.
		if (this.playerControl.AI.state == ePlayerState.walk) {
			this.playerControl.initJoystickStop();
		}
	}
	/// <summary>
	/// While waitForBackFromAttack is set, moves are held back until backFromAttack is raised.
	/// Otherwise a move is sent when backFromAttack forces one or the pointer has moved more than
	/// joystickSensitivity pixels. Example with sensitivity 10 and old position (100,100):
	/// (106,108) is exactly 10 away and sends nothing, while (106,109) is about 10.8 away and sends
	/// a move.
	/// </summary>
	private void JoystickColStay(Vector2 newJoystickPos) {
		if (this.waitForBackFromAttack && this.backFromAttack) {
			this.waitForBackFromAttack = false;
		}
		if (!this.waitForBackFromAttack) {
			if (this.backFromAttack || Vector2.Distance(newJoystickPos, this.oldJoystickPos) > this.joystickSensitivity) {
				this.backFromAttack = false;
				this.oldJoystickPos = newJoystickPos;
				this.playerControl.initJoystickMove(this.joystickOrigin,this.oldJoystickPos, this.joystickAngle);
			}
		}
	}
	/// <summary>
	/// Touch indices shift as fingers lift, so the stable fingerId is searched. A return of -1
	/// means the finger is gone, and callers treat that as a release.
	/// </summary>
	private int GetIndexByFingerID(int fingerID) {
		for (int t = 0;t<Input.touchCount;t++) {
			if (Input.GetTouch(t).fingerId == fingerID) return t;
		}
		return -1;
	}
	void Update() {
		if (this.gameControl.LevelLoadingEvent.dungeonIsReadyToPlay) {
			// Death or an active message request drops the floor and joystick presses and skips
			// all input for the frame.
			if (this.playerControl.AI.dead || this.gameControl.message.requestActive) {
				this.floorColPressed = false;
				this.joystickColPressed = false;
				return;
			}
			// While set, the frame returns early and does nothing until the press ends; the flag
			// is cleared outright once no mouse button is held.
			if (this.waitMouseUp) {
				if (Input.GetMouseButton(0)) {
					if (this.gameControl.isTouchScreen) {
						if (Input.touchCount > 0) {
							if (Input.GetTouch(0).phase == TouchPhase.Ended) this.waitMouseUp = false;
						}
					} else {
						if (Input.GetMouseButtonUp(0)) this.waitMouseUp = false;
					}
					return;
				} else {
					// remove waitMouseUp if no button is pressed
					this.waitMouseUp = false;
				}
			}
			// floorCol
			if (this.floorColPressed) {
				if (this.gameControl.isTouchScreen) {
					int floorIdx = this.GetIndexByFingerID(this.fingerIDfloorCol);
					// A missing, ended or canceled finger releases the press; any other phase
					// keeps steering toward that finger's position.
					if (floorIdx < 0 || Input.GetTouch(floorIdx).phase == TouchPhase.Ended || Input.GetTouch(floorIdx).phase == TouchPhase.Canceled) {
						this.FloorColRelease();
					} else {
						this.FloorColStay(this.gameCam.ScreenPointToRay(Input.GetTouch(floorIdx).position));
					}
				} else {
					if (Input.GetMouseButtonUp(0)) {
						this.FloorColRelease();
					} else {
						this.FloorColStay(this.gameCam.ScreenPointToRay(Input.mousePosition));
					}
				}
			}
			// joystickCol
			if (this.joystickColPressed) {
				if (this.gameControl.isTouchScreen) {
					int joystickIdx = this.GetIndexByFingerID(this.fingerIDjoystick);
					if (joystickIdx < 0 || Input.GetTouch(joystickIdx).phase == TouchPhase.Ended || Input.GetTouch(joystickIdx).phase == TouchPhase.Canceled) {
						this.JoystickColRelease();
					} else {
						this.JoystickColStay(Input.GetTouch(joystickIdx).position);
					}
				} else {
					if (Input.GetMouseButtonUp(0)) {
						this.JoystickColRelease();
					} else {
						this.JoystickColStay(Input.mousePosition);
					}
				}
			}
			// A held skill button calls InitSkillStart again on every frame until its finger or
			// the mouse button is released.
			for (int t = 0; t < 5; t++) {
				if (this.skillButtonPressed[t]) {
					if (this.gameControl.isTouchScreen) {
						if (Input.touchCount > 0) {
							int skillIdx = this.GetIndexByFingerID(this.fingerIDskillButton[t]);
							if (skillIdx < 0 || Input.GetTouch(skillIdx).phase == TouchPhase.Ended || Input.GetTouch(skillIdx).phase == TouchPhase.Canceled) this.skillButtonPressed[t] = false;
						}
					} else {
						if (Input.GetMouseButtonUp(0)) this.skillButtonPressed[t] = false;
					}
					if (this.skillButtonPressed[t]) {
						this.skillButtonControl.InitSkillStart(t);
					}
				}
			}
			
			// check GUIs
			if (this.gameControl.guiInfo[(int)eGuiMode.none].on && !this.shopControl.guiActive) {
				if (!this.gameControl.isTouchScreen) {
					// At most one key is handled per frame, the first in scanKey order that went
					// down.
					foreach (KeyCode t in this.scanKey) {
						if (Input.GetKeyDown(t)) {
							this.ExecKeyInput(t);
							break;
						}
					}
				}
				bool check= false;
				int fingerID = 0;
				Vector3 mousePos = Vector3.zero;
				if (gameControl.isTouchScreen) {
					// Only the first finger that began this frame is handled; other new touches in
					// the same frame are ignored. With a mouse, fingerID stays 0.
					for (int t = 0;t<Input.touchCount;t++) {
						if (Input.GetTouch(t).phase == TouchPhase.Began){
							check = true;
							mousePos = Input.GetTouch(t).position;
							fingerID = Input.GetTouch(t).fingerId;
							break;
						}
					}
				} else {
					if (Input.GetMouseButtonDown(0)) {
						check = true;
						mousePos = Input.mousePosition;
					}
				}
				if (check) {
					Player_Control.strQueuedTarget target = new Player_Control.strQueuedTarget();
					this.ray = this.gameCam.ScreenPointToRay(mousePos);
					// The ray is cast from the camera position along the pointer direction for at
					// most 50 units, and only against the layers in layerMask.
					if (Physics.Raycast(this.gameCam.transform.position,ray.direction, out this.hit,50,this.layerMask)) {
						switch (this.hit.transform.gameObject.layer) {
							case 8: // floor
								// A floor press cannot start while the joystick is held, and the
								// joystick check below refuses while the floor is held, so at most
								// one of them drives movement.
								if (!this.joystickColPressed && !this.gameControl.hintsLockScreenTouch) {
									this.fingerIDfloorCol = fingerID;
									this.floorColPressed = true;
									target.type = eQueuedTargetType.position;
									target.pos = Dungeon_Control.Pos2Tile(this.hit.point);
									this.playerControl.userGotoTarget(target);
									this.waitForBackFromAttack = false;
								}
								break;
							case 10: // respawnCol / joystick
								switch(this.hit.collider.gameObject.name) {
									case "JoystickCol"://JoystickCol
										if (!this.floorColPressed) {
											this.fingerIDjoystick = fingerID;
											this.oldJoystickPos = mousePos;
											this.joystickColPressed = true;
											// If a non-auto attack, skill or attack transition is
											// in progress, joystick movement waits for
											// backFromAttack. An auto-attack lets the move start
											// at once.
											if (this.playerControl.AI.attackStarted || this.playerControl.AI.attackEnding || this.playerControl.AI.state == ePlayerState.meleeAttack || this.playerControl.AI.state == ePlayerState.rangedAttack || this.playerControl.AI.state == ePlayerState.skill) {
												if (!this.playerControl.AI.currentAttackIsAutoAttack) {
													this.waitForBackFromAttack = true;
												} else {
													this.waitForBackFromAttack = false;
												}
											}
											if (!this.waitForBackFromAttack) {
												this.playerControl.initJoystickMove(this.joystickOrigin, this.oldJoystickPos, this.joystickAngle);
											}
										}
										break;
									case "SkillButton"://SkillButton
										if (!this.joystickColPressed) {
											// Opening the skill tree sets its waitMouseUp first
											// and hides the skill button; like the other menu
											// buttons, it is ignored while the joystick is held.
											this.skillTreeControl.waitMouseUp = true;
											this.gameControl.setGUI(eGuiMode.skills, true);
											this.gameControl.goSkillButton.SetActive(false);
										}
										break;
									case "StatsButton"://StatsButton
										if (!this.joystickColPressed) {
											this.gameControl.setGUI(eGuiMode.stats, true);
											this.inventoryControl.waitMouseUp = true;
											this.gameControl.setGUI(eGuiMode.inventory, true);
											this.gameControl.goStatsButton.SetActive(false);
										}
										break;
									case "LootButton"://LootButton
										if (!this.joystickColPressed) {
											this.tradeControl.waitMouseUp = true;
											this.tradeControl.EnableGUI();
										}
										break;
									case "MenuButton"://MenuButton
										if (!this.joystickColPressed) {
											this.gameControl.setGUI(eGuiMode.options, true);
										}
										break;
									case "FlaskControl"://FlaskControl
										// The flask works even while the joystick is held, unlike
										// the menu buttons.
										this.playerControl.DrinkPotion(false);
										break;
									case "SkillButton00"://SkillButton 0
										// The finger ID is stored so the held-button loop above
										// can detect this button's release.
										this.skillButtonPressed[0] = true;
										this.fingerIDskillButton[0] = fingerID;
										this.skillButtonControl.InitSkillStart(0);
										break;
									case "SkillButton01"://SkillButton 1
										this.skillButtonPressed[1] = true;
										this.fingerIDskillButton[1] = fingerID;
										this.skillButtonControl.InitSkillStart(1);
										break;
									case "SkillButton02"://SkillButton 2
										this.skillButtonPressed[2] = true;
										this.fingerIDskillButton[2] = fingerID;
										this.skillButtonControl.InitSkillStart(2);
										break;
									case "SkillButton03"://SkillButton 3
										this.skillButtonPressed[3] = true;
										this.fingerIDskillButton[3] = fingerID;
										this.skillButtonControl.InitSkillStart(3);
										break;
									case "SkillButton04"://SkillButton 4
										this.skillButtonPressed[4] = true;
										this.fingerIDskillButton[4] = fingerID;
										this.skillButtonControl.InitSkillStart(4);
										break;
								}
								break;
							case 11: // enemy
								// The enemy component is searched in the hit object's children.
								if (!this.gameControl.hintsLockScreenTouch) playerControl.UserAttackEnemy(this.hit.transform.GetComponentInChildren<Enemy_Control>());
								break;
							case 13: // npc
								target.type = eQueuedTargetType.npc;
								target.npc = this.hit.transform.GetComponentInChildren<NPC>();
								playerControl.userGotoTarget(target);
								break;
							case 15: // interactable = trigger = portal + shrine etc.
								target.type = eQueuedTargetType.trigger;
								target.trigger = this.hit.transform.GetComponentInParent<TriggerClass>();
								// Only the listed trigger types are walked to. A hellgate counts
								// only while the arcade's sgOpen is set, and any other type is
								// ignored.
								if (target.trigger.type == eTriggerType.chest || target.trigger.type == eTriggerType.breakable || target.trigger.type == eTriggerType.gateway || target.trigger.type == eTriggerType.merchant || target.trigger.type == eTriggerType.multifunctional || target.trigger.type == eTriggerType.shrine || target.trigger.type == eTriggerType.stash || target.trigger.type == eTriggerType.checkpoint || target.trigger.type == eTriggerType.arcadeEntry || target.trigger.type == eTriggerType.arcadeExit || target.trigger.type == eTriggerType.trigger) {
									playerControl.userGotoTarget(target);
								} else if (target.trigger.type == eTriggerType.hellgate) {
									if (this.gameControl.arcade.sgOpen) playerControl.userGotoTarget(target);
								}
								break;
							case 17: // XP-Portal
								target.type = eQueuedTargetType.portal;
								// The target tile comes from the portal's own position, not from
								// the hit point.
								target.pos = Dungeon_Control.Pos2Tile(this.hit.transform.position);
								playerControl.userGotoTarget(target);
								break;
						}
					}
				}
			}
		} // gameControl.LevelLoadingEvent.dungeonIsReadyToPlay
	}
	#endregion
}
