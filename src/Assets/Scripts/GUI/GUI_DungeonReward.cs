/*
 * Shows the end-of-dungeon result screen. InitTierup scores the finished dungeon into six weighted
 * rating slots. Update then counts the slots up one after another and adds the growing rating to
 * the arcade score, while OnGUI draws the counters, a rating pointer and the gold still to win.
 * After the last slot, CreateRewardItem pays gold and drops a magic or rare item scaled to the
 * rating, and the reward panel's Continue button hands the result to the shop. With backFromShop
 * set, OnGUI offers Continue and, after the first stage, Replay; each logs an analytics event and
 * loads the hub. Initialize must run first.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.Threading;
using ChartboostSDK;

/// <summary>
/// The screen's phases are held in separate flags rather than one state field: tierupPrepare while
/// the completion banner fades, tierupCountActive while slots count, showRewardWin while the reward
/// panel is up, itemRewardDone once an item exists, and backFromShop for the final choice.
/// </summary>
public class GUI_DungeonReward : MonoBehaviour {

		public GUISkin guiSkinIblis;

		[Header("Bitmaps")]
		public Texture2D texTierupBg;
		public Texture2D texOvInfoCompleted;
		public Texture2D texPointer;
		public Texture2D texRatingBar;
		public Texture2D texBtContinue;
		public Texture2D texBtReplay;
		public Texture2D texBtCancel;
		public Texture2D texWinInfoLvlUp;
		public Texture2D texBlack;
		public Texture2D texRatingNrg;
		public Texture2D texRewardWin;
		public Texture2D[] texSlotType;
		public Texture2D[] texSlotTypeBig;
		public Texture2D texGold;
		public Texture2D texLine;
		
		/// <summary>
		/// Layout rectangles are filled once by InitGUI from boxSide and Screen.width, so they
		/// reflect the screen size at the time Initialize ran.
		/// </summary>
		Rect rectRewardWin;
		Rect rectLine;
		Rect rectRewardItem;
		Rect rectRewardText;
		Rect rectRewardIconBig;
		Rect rectRewardIconSmall;
		
		Rect rectButtonLeft;
		Rect rectButtonCenter;
		Rect rectButtonRight;
		Rect rectTierupBg;
		Rect rectTierupDungeonName;
		Rect rectRatingBar;
		Rect rectWinGoldIcon;
		Rect rectPlayerName;
		Rect rectPlayerLvl;
		Rect rectPlayerGold;
		Rect rectLevelCap;
		Rect rectWinGoldGet;
		Rect rectCompleted;
		/// <summary>
		/// One title rect and one result rect per stats row, in the order time, kills, damage.
		/// </summary>
		Rect[] rectStatsTitle = new Rect[3];
		Rect[] rectStatsResult = new Rect[3];
		
		/// <summary>
		/// Offsets are in boxSide units; InitGUI subtracts x from the screen centre, so a positive
		/// x moves these labels left.
		/// </summary>
		public Vector2 posPlayername;
		public Vector2 posPlayerLvl;
		public Vector2 posPlayerGold;
		public Vector2 posLevelCap;
		
		/// <summary>
		/// Vertical position, in boxSide units, of the first stats row; each further row sits 0.35
		/// units lower.
		/// </summary>
		public float statsLine;
		
		/// <summary>
		/// posLine is the divider's top in boxSide units; the reward offsets are added to the
		/// screen centre, so unlike the player offsets a positive x moves right.
		/// </summary>
		public float posLine;
		public Vector2 posRewardIcon;
		public Vector2 posRewardItem;
		public Vector2 posRewardText;
		
		[Header("FontSize")]
		public float fontSizeTierupDungeonName;
		public float fontSizeWinGold;
		public float fontSizeRating;
		public float fontSizeInfo;
		public float fontSizePlayer;
		public float fontSizePlayerInfo;
		public float fontSizeRewardText;
		
		[Header("Color")]
		public Color colorTierupDungeonName;
		public Color colorWinGold;
		public Color colorRatingTitle;
		public Color colorRatingResult;
		public Color colorInfo;
		public Color colorPlayerInfo;
		public Color colorLevelCap;

		Game_Control gameControl;
		GUI_Inventory inventoryControl;
		Player_Control playerControl;
		GUI_shop shopControl;

		/// <summary>
		/// Layout unit for every rect and font size on this screen.
		/// </summary>
		float boxSide;
		/// <summary>
		/// tierUpRating grows during the count and ends as the sum of the counted slots' ratings.
		/// tierUpRatingOld holds the total reached before the current slot began. tierUpRatingMax
		/// is the sum of all six weights, so tierUpRating / tierUpRatingMax is the result fraction
		/// used for gold, item, pointer, soul points and analytics.
		/// </summary>
		float tierUpRating;
		float tierUpRatingOld;
		float tierUpRatingMax;
		/// <summary>
		/// Gold paid at a full result; the amount actually paid is scaled by the result fraction.
		/// </summary>
		int winGoldMax;
		int winGold;

		public bool showGUI;
		bool showRewardWin;
		bool tierupPrepare;
		bool tierupCountActive;
		bool itemRewardDone;

		/// <summary>
		/// Reset to false by InitTierup; only while it is true does OnGUI draw the continue/replay
		/// choice and the item summary.
		/// </summary>
		public bool backFromShop;
		
		/// <summary>
		/// Rating at the previous scored frame, so Update adds only each frame's increase to the
		/// arcade score.
		/// </summary>
		float tierUpRatingLastFrame;
		
		/// <summary>
		/// Stage currently counting; after prepare the stages run in the order the switch in Update
		/// chains them.
		/// </summary>
		eTierupType tierupStage;
		
		/// <summary>
		/// One TierupClass per eTierupType name. Slots 0 to 5 hold time, the four kill tiers and
		/// damage, and slot 7 is the fade timer of the completion banner, so the enum needs at
		/// least eight names.
		/// </summary>
		TierupClass[] dungeonRatingList;
		
		[Header("Weights")]
		public structTierUpWeight[] tierUpWeight;
		
		[System.Serializable]
		public struct structTierUpWeight {
				public eTierupType type;
				public int weight;
		}

		public float damStatMeleeWeight;
		public float damStatRangedWeight;
		/// <summary>
		/// Result fraction at which the reward turns from magic to rare; OnGUI uses the same value
		/// to split the rating bar into its magic and rare parts.
		/// </summary>
		public float rareLimit;

		public Color colorMagic;
		public Color colorRare;

		ItemClass rewardItem;
		public Texture2D texBtInfo;
		public Texture2D texBtInfoStrong;
		public Texture2D texInfo;

		/// <summary>
		/// True while the info overlay is held open; set and cleared only by Update from mouse
		/// input.
		/// </summary>
		bool infoActive;

		/// <summary>
		/// Must run before InitTierup and before showGUI is set, because Update and OnGUI
		/// dereference the controllers and the slot array prepared here. The slots are allocated
		/// once and reused for every later result screen.
		/// </summary>
		public void Initialize() {
				shopControl = InstanceFinder.Find <GUI_shop>();
				gameControl = InstanceFinder.Find <Game_Control>();
				inventoryControl = InstanceFinder.Find <GUI_Inventory>();
	
				dungeonRatingList = new TierupClass[System.Enum.GetNames(typeof(eTierupType)).Length];
	
				for (int i = 0; i < dungeonRatingList.Length ; i++) {
						dungeonRatingList[i] = new TierupClass();
				}
				
				// Screen.height / 8 is integer division before conversion, so boxSide is a whole
				// number: 1080 gives 135, and both 1000 and 1001 give 125.
				boxSide = Screen.height / 8;
	
				InitGUI();
		}

		/// <summary>
		/// Flips the y axis because Input.mousePosition counts from the bottom edge while GUI rects
		/// count from the top; on a 1080 high screen a mouse y of 1000 becomes 80.
		/// </summary>
		public Vector2 mousePosGUI() {
				return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		/// <summary>
		/// The info overlay works as press-and-hold. A press inside the top-left boxSide square
		/// opens it, and while it is open the method returns early, which also pauses the count,
		/// until the button is released.
		/// </summary>
		void Update() {

				if (showGUI) {
						if (infoActive) {
								if (Input.GetMouseButtonUp(0)) {
										infoActive = false;
								}
								return;
						}
						if (Input.GetMouseButtonDown(0)) {
							if (new Rect(0f, 0f, boxSide, boxSide).Contains(mousePosGUI())) {
								infoActive = true;
							}
						}
				}
				
				if (tierupCountActive) {
						if (tierupStage != eTierupType.prepare) {
								// The frame's rise in rating, as a share of the maximum, is scaled
								// into score points and truncated per frame; a rise of 0.5 with a
								// maximum of 10 and resultScoreScale 1000 adds 50.
								gameControl.arcade.score += (int) ((tierUpRating - tierUpRatingLastFrame) / tierUpRatingMax * gameControl.arcade.resultScoreScale);
								tierUpRatingLastFrame = tierUpRating;
						}
						
						
						
						switch (tierupStage) {
						
								// Slot 7 starts at 4 and falls by 2 per second, so this phase
								// lasts two seconds; OnGUI uses the count as the banner alpha,
								// which drops below 1 only in the last half second.
								case eTierupType.prepare:
									if (dungeonRatingList[7].count <= dungeonRatingList[7].value) {
											tierupPrepare = false;
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierupStage = eTierupType.playtime;
									} else {
											dungeonRatingList[7].count += dungeonRatingList[7].countSpeed * Time.deltaTime;			
									}
									break;
		
		
		
		
		
							
							
								// Every counting stage follows this pattern. If the slot is
								// already full, it plays a tick, moves to the next stage and
								// snapshots the total. Otherwise it advances count by countSpeed
								// per second, clamps it to value and sets the total to the
								// snapshot plus rating times count / value. A slot whose value is
								// 0 passes the first check at once, so its division and rating are
								// never reached. Here countSpeed equals value, so the time slot
								// takes about one second.
								case eTierupType.playtime:
									if (dungeonRatingList[0].count >= dungeonRatingList[0].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierupStage = eTierupType.killNorm;
											tierUpRatingOld = tierUpRating;
									} else {
											dungeonRatingList[0].count += dungeonRatingList[0].countSpeed * Time.deltaTime;
											if (dungeonRatingList[0].count >= dungeonRatingList[0].value) {
													dungeonRatingList[0].count = dungeonRatingList[0].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[0].rating * (dungeonRatingList[0].count / dungeonRatingList[0].value)));
									}
									break;
						
						
						
						
						
						
							
								// Kill slots count at least 10 per second, so 4 kills take 0.4
								// seconds and 50 kills take one second.
								case eTierupType.killNorm:
									if (dungeonRatingList[1].count >= dungeonRatingList[1].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											dungeonRatingList[1].count = dungeonRatingList[1].value;
											tierupStage = eTierupType.killChamp;
											tierUpRatingOld = tierUpRating;
									} else {
											dungeonRatingList[1].count += dungeonRatingList[1].countSpeed * Time.deltaTime;
											if (dungeonRatingList[1].count >= dungeonRatingList[1].value) {
													dungeonRatingList[1].count = dungeonRatingList[1].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[1].rating * (dungeonRatingList[1].count / dungeonRatingList[1].value)));
									}
									break;
								case eTierupType.killChamp:
									if (dungeonRatingList[2].count >= dungeonRatingList[2].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierupStage = eTierupType.killRare;
											tierUpRatingOld = tierUpRating;
									} else {
											dungeonRatingList[2].count += dungeonRatingList[2].countSpeed * Time.deltaTime;
											if (dungeonRatingList[2].count >= dungeonRatingList[2].value) {
													dungeonRatingList[2].count = dungeonRatingList[2].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[2].rating * (dungeonRatingList[2].count / dungeonRatingList[2].value)));
									}
									break;
								case eTierupType.killRare:
									if (dungeonRatingList[3].count >= dungeonRatingList[3].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierupStage = eTierupType.killBoss;
											tierUpRatingOld = tierUpRating;
									} else {
											dungeonRatingList[3].count += dungeonRatingList[3].countSpeed * Time.deltaTime;
											if (dungeonRatingList[3].count >= dungeonRatingList[3].value) {
													dungeonRatingList[3].count = dungeonRatingList[3].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[3].rating * (dungeonRatingList[3].count / dungeonRatingList[3].value)));
									}
									break;		
								case eTierupType.killBoss:
									if (dungeonRatingList[4].count >= dungeonRatingList[4].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierupStage = eTierupType.damage;
											tierUpRatingOld = tierUpRating;
									} else {
											dungeonRatingList[4].count += dungeonRatingList[4].countSpeed * Time.deltaTime;
											if (dungeonRatingList[4].count >= dungeonRatingList[4].value) {
													dungeonRatingList[4].count = dungeonRatingList[4].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[4].rating * (dungeonRatingList[4].count / dungeonRatingList[4].value)));
									}
									break;
							
								// The last stage ends the count. It stops further counting, turns
								// the final fraction into the reward through CreateRewardItem, and
								// only then sets the flags that make OnGUI show the reward panel,
								// which reads rewardItem.
								case eTierupType.damage:
									if (dungeonRatingList[5].count >= dungeonRatingList[5].value) {
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											gameControl.SfxPlay(eUIsoundType.countUp, eUIspeakerType.ambient);
											tierUpRatingOld = tierUpRating;
											tierupCountActive = false;
											CreateRewardItem(tierUpRating / tierUpRatingMax);
											itemRewardDone = true;
											showRewardWin = true;
									} else {
											dungeonRatingList[5].count += dungeonRatingList[5].countSpeed * Time.deltaTime;
											if (dungeonRatingList[5].count >= dungeonRatingList[5].value) {
													dungeonRatingList[5].count = dungeonRatingList[5].value;
											}
											tierUpRating = (tierUpRatingOld + (dungeonRatingList[5].rating * (dungeonRatingList[5].count / dungeonRatingList[5].value)));
									}
									break;
		
								default:
									
									break;
						}
						
						
						
				}
		}

		/// <summary>
		/// Worked example with winGoldMax 200, spawnLvl 10 and result 0.75: gold rises by 150,
		/// quality is rare when rareLimit is at most 0.75, lvlMin is (int)14.5 = 14 and lvlMax is
		/// (int)19 = 19.
		/// </summary>
		void CreateRewardItem(float result) {
				
				inventoryControl.gold += (int) (winGoldMax * result);
				
				eItemQuality itemQuality = eItemQuality.none;
				if (result < rareLimit) {
						itemQuality = eItemQuality.magic;
				} else {
						itemQuality = eItemQuality.rare;
				}
				
				int lvlMin = (int) (gameControl.dungeon.spawnLvl + result * 6f);
				int lvlMax = (int) (gameControl.dungeon.spawnLvl + result * 12f);
				
				ItemClass item = null;
				eItemType type = eItemType.melee;
				eWeaponType wType = eWeaponType.axe;
				bool invBig = false;
				
				// The whole roll repeats until GetItem returns an item; about a third of the rolls
				// aim for a weapon, and the rest pick one of nine other item types evenly.
				do {
		
						if (Random.value < 0.33f) {
		
								// The weapon class follows the damage the player dealt. More
								// ranged than melee damage gives a bow, or a spear one time in
								// four, always in a big slot. Otherwise an axe, mace or sword is
								// chosen, in a big slot one time in three, and one time in ten it
								// becomes a spear that always takes a big slot.
								if (gameControl.arcade.damTotalRanged > gameControl.arcade.damTotalMelee) {
										type = eItemType.ranged;
										wType = eWeaponType.bow;
										if (Random.value < 0.25f) {
												wType = eWeaponType.spear;
										}
										invBig = true;
								} else {
										type = eItemType.melee;
										switch (Random.Range(0,3)) {
												
												case 0:
														wType = eWeaponType.axe;
													break;
												case 1:
														wType = eWeaponType.mace;
													break;
												case 2:
														wType = eWeaponType.sword;
													break;
										}
										if (Random.value < 0.33f) {
												invBig = true;
										}
										if (Random.value < 0.10f) {
												wType = eWeaponType.spear;
												invBig = true;
										}
								}
						} else {
		
								// Random.Range with int arguments excludes the upper bound, so 0
								// to 8 covers the nine cases. This branch sets only type, so wType
								// and invBig keep the values of an earlier roll, or axe and false
								// on the first.
								switch (Random.Range(0,9)) {
										
										case 0:
												type = eItemType.amulet;
											break;
										case 1:
												type = eItemType.armor;
											break;
										case 2:
												type = eItemType.boots;
											break;
										case 3:
												type = eItemType.gloves;
											break;
										case 4:
												type = eItemType.helm;
											break;
										case 5:
												type = eItemType.potion;
											break;
										case 6:
												type = eItemType.relic;
											break;
										case 7:
												type = eItemType.ring;
											break;
										case 8:
												type = eItemType.shield;
											break;
								}
						}
						
						item = InstanceFinder.Find<item_control>().GetItem(type,itemQuality, lvlMin, wType, invBig, lvlMax, true);
				
				} while (item == null);
				
				// The drop sound plays only if Drop2Bag reports success, but rewardItem is kept
				// either way for the reward panel.
				if (InstanceFinder.Find<GUI_stash>().Drop2Bag(item)) {
						gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, item.sfxDrop);
				}
				
				rewardItem = item;
				
		}

		/// <summary>
		/// Zeroes the values of every slot but leaves countSpeed; CalculateTierupRating sets it
		/// again for slots 0 to 5 and InitTierup for slot 7.
		/// </summary>
		void ClearDungeonRatingList() {
				for (int i = 0; i < dungeonRatingList.Length; i++) {
						dungeonRatingList[i].count = 0.0f;
						dungeonRatingList[i].value = 0.0f;
						dungeonRatingList[i].maxValue = 0.0f;
						dungeonRatingList[i].rating = 0.0f;
				}
		}

		/// <summary>
		/// Draws everything in one pass per GUI event while showGUI is set. Sections are gated by
		/// the phase flags, and the shown values are read live, so the counters, pointer and gold
		/// animate as Update changes tierUpRating.
		/// </summary>
		void OnGUI() {
				if (showGUI) {
						GUI.skin = guiSkinIblis;
						GUI.depth = 3;
						
						GUI.color = Color.white;
						GUI.DrawTexture(rectTierupBg, texTierupBg, ScaleMode.StretchToFill, true);
						
						GUI.color = colorTierupDungeonName;
						// Font sizes are written to skin styles by index while labels pick styles
						// by name, so the order of styles in the skin decides which labels are
						// resized.
						GUI.skin.customStyles[1].fontSize = (int) (boxSide * fontSizeTierupDungeonName);
						GUI.Label(rectTierupDungeonName, gameControl.dungeon.nameID, "header_center");
						
						if (tierupPrepare) {
								GUI.skin = guiSkinIblis;
								GUI.depth = 2;
								// The banner alpha is slot 7's fade count from Update.
								GUI.color = new Color(1.0f, 1.0f, 1.0f, dungeonRatingList[7].count);
								GUI.DrawTexture(rectCompleted, texWinInfoLvlUp, ScaleMode.StretchToFill, true);
								GUI.DrawTexture(rectCompleted, texOvInfoCompleted, ScaleMode.StretchToFill, true);
						}
						
						
						
						if (tierupStage != eTierupType.prepare) {
								
								GUI.color = colorPlayerInfo;
								GUI.skin.customStyles[0].fontSize = (int) (boxSide * fontSizePlayer);
								GUI.skin.customStyles[3].fontSize = (int) (boxSide * fontSizePlayerInfo);
								GUI.Label(rectPlayerName, string.Format("{0}", gameControl.playerName), "header_left");
								GUI.Label(rectPlayerLvl, string.Format("Level <b>{0:0}</b> ({1})", playerControl.lvl, gameControl.arcade.difficulty.ToString()), "normal_left");
								GUI.Label(rectPlayerGold, string.Format("Gold <b>{0:n0}</b>", inventoryControl.gold + winGoldMax * (tierUpRating / tierUpRatingMax)), "normal_left");
								
								GUI.color = colorLevelCap;
								
								if (shopControl.IsVip()) {
										GUI.Label(rectLevelCap, "VIP Member", "normal_left");
								} else {
									GUI.Label(rectLevelCap, string.Format("LevelCap <b>{0:n0}</b>", shopControl.shopInfo.levelCap), "normal_left");	
								}
								
								// Shown only while counting: the gold still to be earned, which
								// shrinks as the rating rises; with winGoldMax 200 and a fraction
								// of 0.4 it reads 120.
								if (tierupCountActive) {
										GUI.color = colorWinGold;
										GUI.skin.customStyles[6].fontSize = (int) (boxSide * fontSizeWinGold);
										GUI.Label(rectWinGoldGet, string.Format("{0:n0}", winGoldMax - winGoldMax * (tierUpRating / tierUpRatingMax)), "bold_left");
										GUI.color = Color.white;
										GUI.DrawTexture(rectWinGoldIcon, texGold, ScaleMode.StretchToFill, true);
								}
								
								
								
								// The coloured bar spans six boxSide units from three units left
								// of centre, split at rareLimit; with rareLimit 0.7 and boxSide
								// 135 the magic part is 567 pixels wide and the rare part 243.
								GUI.color = colorMagic;
								GUI.DrawTexture(new Rect(Screen.width / 2 - (3.0f * boxSide), 1.6f * boxSide, 6.0f * rareLimit * boxSide, boxSide), texRatingNrg, ScaleMode.StretchToFill, true);
								
								GUI.color = colorRare;
								GUI.DrawTexture(new Rect((Screen.width / 2 - (3.0f * boxSide)) + (6.0f * rareLimit * boxSide), 1.6f * boxSide, 6.0f * (1.0f - rareLimit) * boxSide, boxSide), texRatingNrg, ScaleMode.StretchToFill, true);
								
								GUI.color = Color.white;
								GUI.DrawTexture(rectLine, texLine, ScaleMode.StretchToFill);
								GUI.DrawTexture(rectRatingBar, texRatingBar, ScaleMode.StretchToFill, true);
								// The pointer is one unit wide and starts half a unit left of the
								// fraction's spot. Its middle therefore sits at the fraction along
								// the six-unit bar and crosses the magic/rare boundary when the
								// fraction reaches rareLimit, the threshold CreateRewardItem uses.
								GUI.DrawTexture(new Rect(Screen.width / 2 - 3.5f * boxSide + 6 * (tierUpRating / tierUpRatingMax) * boxSide, 1.6f * boxSide, boxSide, boxSide), texPointer, ScaleMode.StretchToFill, true);
								
								
								GUI.skin.customStyles[4].fontSize = (int) (boxSide * fontSizeRating);
								GUI.skin.customStyles[3].fontSize = (int) (boxSide * fontSizeRating);
								GUI.color = colorRatingTitle;
								GUI.Label(rectStatsTitle[0], "Time", "normal_left");
								GUI.color = colorRatingResult;
								System.TimeSpan ts1 = System.TimeSpan.FromSeconds(dungeonRatingList[0].count);
								System.TimeSpan ts2 = System.TimeSpan.FromSeconds(dungeonRatingList[0].maxValue);
								string strTime;
								// Both sides switch to hours when either time reaches an hour, so
								// they share one format; 75 s against 3700 s gives
								// 00:01:15/01:01:40.
								if (ts1.Hours >= 1 || ts2.Hours >= 1) {
										strTime = string.Format("{0:D2}:{1:D2}:{2:D2}/{3:D2}:{4:D2}:{5:D2}", ts1.Hours, ts1.Minutes, ts1.Seconds,ts2.Hours, ts2.Minutes, ts2.Seconds);
								} else {
										strTime = string.Format("{0:D2}:{1:D2}/{2:D2}:{3:D2}", ts1.Minutes, ts1.Seconds, ts2.Minutes, ts2.Seconds);
								}
								GUI.Label(rectStatsResult[0], strTime, "normal_center");
								
								GUI.color = colorRatingTitle;
								GUI.Label(rectStatsTitle[1], "Kills", "normal_left");
								GUI.color = colorRatingResult;
								// Slot 1 kills are always shown; slots 2 to 4 are appended only
								// when the dungeon had enemies of that tier, each in its own
								// colour.
								string strResult = string.Format("{0:0}/{1:0}", (int) dungeonRatingList[1].count, (int) dungeonRatingList[1].maxValue);
								if (dungeonRatingList[2].maxValue > 0) {
										strResult += string.Format(", <color=#3399ff>{0:0}/{1:0}</color>", (int) dungeonRatingList[2].count, (int) dungeonRatingList[2].maxValue);
								}
								if (dungeonRatingList[3].maxValue > 0) {
										strResult += string.Format(", <color=#ffcc00>{0:0}/{1:0}</color>", (int) dungeonRatingList[3].count, (int) dungeonRatingList[3].maxValue);
								}
								if (dungeonRatingList[4].maxValue > 0) {
										strResult += string.Format(", <color=#ff00ff>{0:0}/{1:0}</color>", (int) dungeonRatingList[4].count, (int) dungeonRatingList[4].maxValue);
								}
								GUI.Label(rectStatsResult[1], strResult, "normal_center");
								
								GUI.color = colorRatingTitle;
								GUI.Label(rectStatsTitle[2], "Damage", "normal_left");
								GUI.color = colorRatingResult;
								GUI.Label(rectStatsResult[2], string.Format("{0:0}/{1:0}", (int) dungeonRatingList[5].count, (int) dungeonRatingList[5].maxValue), "normal_center");
								
								// CreateRewardItem sets rewardItem before showRewardWin becomes
								// true, so the item fields read below are available.
								if (showRewardWin) {
										GUI.color = new Color(1.0f, 1.0f, 1.0f , 0.6f);
										GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill);
										GUI.color = Color.white;
										GUI.DrawTexture(rectRewardWin, texRewardWin, ScaleMode.StretchToFill);
										GUI.color = colorTierupDungeonName;
										GUI.skin.customStyles[1].fontSize = (int) (boxSide * fontSizeTierupDungeonName);
										GUI.Label(new Rect(Screen.width / 2, 2.7f * boxSide, 0f, 0f), "Your Rewards", "header_center");
										
										GUI.color = colorRatingResult;
										GUI.skin.customStyles[4].fontSize = (int) (boxSide * fontSizeRating);
										GUI.Label(new Rect(Screen.width / 2, 3.5f * boxSide, 0f, 0f), string.Format("Gold: +{0:0}", winGoldMax * (tierUpRating / tierUpRatingMax)), "normal_center");
										
										string strReward = rewardItem.type.ToString();
										if (rewardItem.type == eItemType.melee || rewardItem.type == eItemType.ranged) {
												strReward = rewardItem.wType.ToString();
										}
										
										// The name is lower-cased and then title-cased, so amulet
										// shows as Amulet.
										strReward = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(strReward.ToLower());
										strReward += " <b>"; 
										switch (rewardItem.quality) {
												case eItemQuality.highQ:
												case eItemQuality.normalQ:
												case eItemQuality.lowQ:
														strReward += "<color=#ffffff>";
														break;
												case eItemQuality.magic:
														strReward += "<color=#5190F6>";
														break;
												case eItemQuality.rare:
														strReward += "<color=#CEB22D>";
														break;
												default:
														break;
										}
										if (!string.IsNullOrEmpty(rewardItem.strPrefix)) {
												strReward += rewardItem.strPrefix + " ";
										}
										strReward += rewardItem.nameID;
										if (!string.IsNullOrEmpty(rewardItem.strSuffix)) {
												strReward += " " + rewardItem.strSuffix;
										}
										
										strReward += "</color></b> \n(dropped to your stash)";
										
										GUI.Label(new Rect(Screen.width / 2, 3.9f * boxSide, 0f, 0f), strReward, "normal_center");
										
										GUI.color = Color.white;
										
										// Slot backgrounds are indexed by the quality's integer
										// value, so texSlotType and texSlotTypeBig need an entry
										// for every quality that can be rolled; big items get a
										// two-unit tall slot.
										if (rewardItem.invBig) {
												GUI.DrawTexture(new Rect(Screen.width / 2 + 3f * boxSide, 2.5f * boxSide, boxSide, 2f * boxSide), texSlotTypeBig[(int) rewardItem.quality], ScaleMode.StretchToFill);
												GUI.DrawTexture(new Rect(Screen.width / 2 + 3f * boxSide, 2.5f * boxSide, boxSide, 2f * boxSide), rewardItem.icon, ScaleMode.StretchToFill);
										} else {
												GUI.DrawTexture(new Rect(Screen.width / 2 + 3f * boxSide, 2.5f * boxSide, boxSide, boxSide), texSlotType[(int) rewardItem.quality], ScaleMode.StretchToFill);
												GUI.DrawTexture(new Rect(Screen.width / 2 + 3f * boxSide, 2.5f * boxSide, boxSide, boxSide), rewardItem.icon, ScaleMode.StretchToFill);
										}
										
										// Soul point lines are hidden for VIP players. The shown
										// amounts are scaled by the fraction, the final-stage
										// bonus takes precedence over the boss bonus, and neither
										// applies on a replayed stage.
										if (!shopControl.IsVip()) {
												GUI.color = colorRatingResult;
												GUI.Label(new Rect(Screen.width / 2, 4.7f * boxSide, 0f, 0f), string.Format("Soulpoints: +{0:0}", shopControl.soulPointDungeonReward * (tierUpRating / tierUpRatingMax)), "normal_center");
												
												if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && gameControl.arcade.replayed == false) {
														GUI.Label(new Rect(Screen.width / 2, 5.1f * boxSide, 0f, 0f), string.Format("FinalStage Soulpoints: +{0:0}", shopControl.soulPointFinalReward * (tierUpRating / tierUpRatingMax)), "normal_center");
												} else if ((int) dungeonRatingList[4].count > 0 && gameControl.arcade.replayed == false) {
														GUI.Label(new Rect(Screen.width / 2, 5.1f * boxSide, 0f, 0f), string.Format("BossStage Soulpoints: +{0:0}", shopControl.soulPointBossReward * (tierUpRating / tierUpRatingMax)), "normal_center");
												}
										}
										
										GUI.color = Color.white;
										
										
										// Closes the panel and hands control to the shop. The
										// bonus passed to InitShop is chosen the same way as the
										// shown one, but as the unscaled amount truncated to int,
										// with the fraction passed separately; it is computed
										// whatever the VIP status.
										if (GUI.Button(new Rect(Screen.width / 2 - boxSide, 5.5f * boxSide, 2.0f * boxSide, 1.0f * boxSide), texBtContinue, "button")) {
												
												
												showRewardWin = false;
												
												int addSoulPoints = 0;
												if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && gameControl.arcade.replayed == false) {
														addSoulPoints = (int) shopControl.soulPointFinalReward;
												} else if ((int) dungeonRatingList[4].count > 0 && gameControl.arcade.replayed == false) {
														addSoulPoints = (int) shopControl.soulPointBossReward;
												}
												
												shopControl.InitShop(eShopFrom.reward, (tierUpRating / tierUpRatingMax), addSoulPoints);
										}
								} 
								
								
						}
						
						// Past the first stage the continue button moves right to make room for
						// Replay, which is offered only then, so the later stageIndex decrement
						// cannot go below zero.
						if (backFromShop) {
							
								GUI.skin.customStyles[4].fontSize = (int) (boxSide * fontSizeInfo);
								GUI.color = colorInfo;
								
								Rect rectContinue = rectButtonCenter;
								if (gameControl.arcade.stageIndex > 0) {
										rectContinue = rectButtonRight;
										GUI.Label(new Rect(Screen.width / 2, 5.5f * boxSide, 0f, 0f), "You want to continue to next dungeon\nor replay last dungeon ?", "normal_center");
								} else {
										GUI.Label(new Rect(Screen.width / 2, 5.5f * boxSide, 0f, 0f), "Continue to next dungeon" , "normal_center");
								}
							
								GUI.color = Color.white;
								// Logs the stage as stageIndex plus one and clears the replay
								// mark. It adds this dungeon's playtime to the run total before
								// ResetDungeonStats is called, then starts loading the hub from a
								// cleaned dungeon.
								if (GUI.Button(rectContinue, texBtContinue, "button")) {
									
										Dictionary<string, object> parameters = new Dictionary<string, object>();
										parameters.Add("difficulty", gameControl.arcade.difficulty);
										parameters.Add("stage", gameControl.arcade.stageIndex +1);
										parameters.Add("dungeonType", gameControl.dungeon.type);
										parameters.Add("result", (tierUpRating / tierUpRatingMax));
										parameters.Add("level", playerControl.lvl);
										parameters.Add("levelCap", shopControl.shopInfo.levelCap);
										
										Analytics.CustomEvent("stageCompleted", parameters);
									
										gameControl.arcade.replayed = false;
									
										showGUI = false;
										gameControl.arcade.playTime += gameControl.dungeon.stats.playtime;
										gameControl.ResetDungeonStats(false);
										gameControl.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
										gameControl.LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
										gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[(int)eDungeonEventSound.door]);
										gameControl.InitLoadDungeon(eLevelType.hub);
									
								}
								if (gameControl.arcade.stageIndex > 0) {
										// Replay marks the run as replayed, and this class grants
										// the final and boss soul point bonuses only while that
										// mark is false. It also steps stageIndex back by one;
										// unlike Continue, it does not add this dungeon's playtime
										// to the run total.
										if (GUI.Button(rectButtonLeft, texBtReplay, "button")) {
											
												Dictionary<string, object> parameters = new Dictionary<string, object>();
												parameters.Add("difficulty", gameControl.arcade.difficulty);
												parameters.Add("stage", gameControl.arcade.stageIndex +1);
												parameters.Add("dungeonType", gameControl.dungeon.type);
												parameters.Add("result", (tierUpRating / tierUpRatingMax));
												parameters.Add("level", playerControl.lvl);
												parameters.Add("levelCap", shopControl.shopInfo.levelCap);
												
												Analytics.CustomEvent("stageReplay", parameters);
										
												gameControl.arcade.replayed = true;
											
												gameControl.arcade.stageIndex--;
												
												showGUI = false;
												gameControl.ResetDungeonStats(false);
												gameControl.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
												gameControl.LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
												gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[(int)eDungeonEventSound.door]);
												gameControl.InitLoadDungeon(eLevelType.hub);
										}
								} 
								
						}
						// Summary shown after the shop: the reward icon and name, plus an info
						// button in the top-left boxSide square that Update watches for presses.
						if (itemRewardDone) {
								if (!showRewardWin && backFromShop) {
										
										GUI.color = Color.white;
										if (rewardItem.invBig) {
												GUI.DrawTexture(rectRewardIconBig, texSlotTypeBig[(int) rewardItem.quality], ScaleMode.StretchToFill);
												GUI.DrawTexture(rectRewardIconBig, rewardItem.icon, ScaleMode.StretchToFill);
										} else {
												GUI.DrawTexture(rectRewardIconSmall, texSlotType[(int) rewardItem.quality], ScaleMode.StretchToFill);
												GUI.DrawTexture(rectRewardIconSmall, rewardItem.icon, ScaleMode.StretchToFill);
										}
										
										GUI.color = colorPlayerInfo;
										GUI.skin.customStyles[8].fontSize = (int) (boxSide * fontSizePlayerInfo);
										GUI.Label(rectRewardItem, string.Format("{0}", rewardItem.nameID), "bold_right");
										
										GUI.color = colorWinGold;
										GUI.skin.customStyles[4].fontSize = (int) (boxSide * fontSizeRewardText);
										GUI.Label(rectRewardText, "dropped to Stash", "normal_center");
										
										
										GUI.color = Color.white;
										if (gameControl.gameSettings.showHints == false) {
												GUI.color = Color.white;
												GUI.DrawTexture(new Rect(0f, 0f, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
										} else {
												// When hints are on, brightness pulses between 1/3
												// and 1 about 0.8 times per second.
												float pulse = (Mathf.Sin(Time.time * 5f) + 2f) / 3f;
												GUI.color = new Color(pulse, pulse, pulse, 1.0f);
												GUI.DrawTexture(new Rect(0f, 0f, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
										}
										
										GUI.color = Color.white;
										if (infoActive) {
											GUI.DrawTexture(new Rect(Screen.width / 2 - 8.0f * boxSide, 0.5f * boxSide, 16.0f * boxSide, 4.0f * boxSide), texInfo, ScaleMode.StretchToFill, true);
										}
								}
						}
				}
		}

		/// <summary>
		/// Starts a new result screen: resets the rating state, scores the dungeon, arms the
		/// two-second banner fade in slot 7 and clears the reward flags. For non-VIP players with a
		/// Chartboost interstitial ready, the ad is shown and the count does not start here;
		/// otherwise StartRewardCount starts it at once.
		/// </summary>
		public void InitTierup() {
				
				rewardItem = null;
				
				// Player_Control is looked up here rather than in Initialize; OnGUI and the
				// analytics events read its level.
				playerControl = InstanceFinder.Find<Player_Control>();
				ClearDungeonRatingList();
				tierUpRatingMax = 0.0f;
				tierUpRating = 0.0f;
				tierUpRatingOld = 0.0f;
				tierUpRatingLastFrame = 0.0f;
				
				CalculateTierupRating();
				tierupPrepare = true;
				tierupStage  = eTierupType.prepare;
				dungeonRatingList[7].count = 4.0f;
				dungeonRatingList[7].value = 0.0f;
				dungeonRatingList[7].countSpeed = -2.0f;
				
				itemRewardDone = false;
				
				backFromShop = false;
				
				if (Chartboost.hasInterstitial(CBLocation.Default) && shopControl.IsVip() == false) {
						Chartboost.showInterstitial(CBLocation.Default);
				} else {
						StartRewardCount();
				}
				
		}

		/// <summary>
		/// Makes the screen visible and starts the count in Update; it also asks Chartboost to
		/// cache an interstitial so one can be ready for a later result screen.
		/// </summary>
		public void StartRewardCount() {
				Chartboost.cacheInterstitial(CBLocation.Default);
				gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[(int)eDungeonEventSound.heroDeath]);
				showGUI = true;
				tierupCountActive = true;
		}

		/// <summary>
		/// Fills slots 0 to 5 from the dungeon stats. value is what the player reached, maxValue is
		/// the reference shown after the slash, countSpeed is how fast Update counts, and rating is
		/// the slot's share of its weight. All six weights go into tierUpRatingMax, so tiers with
		/// no kills still lower the fraction.
		/// </summary>
		void CalculateTierupRating() {
				
				winGoldMax = gameControl.dungeon.gold;
				
				// Time
				dungeonRatingList[0].count = 0.0f;
				dungeonRatingList[0].value = gameControl.dungeon.stats.playtime;
				dungeonRatingList[0].countSpeed = dungeonRatingList[0].value;
				dungeonRatingList[0].maxValue = gameControl.dungeon.stats.averagePlayTime;
				// Matching the average playtime earns half the weight, and the ratio is clamped to
				// 0.01..1.99 so the share stays under the full weight; 300 s average against 200 s
				// played gives 1.5 / 2 = 0.75 of the weight. A playtime of 0 with a positive
				// average divides to infinity and clamps to the top.
				dungeonRatingList[0].rating = (Mathf.Clamp((dungeonRatingList[0].maxValue / dungeonRatingList[0].value), 0.01f, 1.99f) / 2) * tierUpWeight[0].weight;
				tierUpRatingMax += tierUpWeight[0].weight;
				
				// KILL NORM
				dungeonRatingList[1].count = 0.0f;
				dungeonRatingList[1].value = (float) gameControl.dungeon.stats.killedEnemies[0];
				dungeonRatingList[1].maxValue = (float) gameControl.dungeon.stats.totalEnemies[0];
				dungeonRatingList[1].countSpeed = dungeonRatingList[1].value;
				// The floor of 10 per second keeps small counts short: 3 kills count in 0.3
				// seconds instead of one.
				if (dungeonRatingList[1].countSpeed < 10) {
						dungeonRatingList[1].countSpeed = 10;
				}
				tierUpRatingMax += tierUpWeight[1].weight;
				// The share of the weight equals the share of this tier's enemies killed; 30 of 40
				// gives 0.75 of the weight.
				dungeonRatingList[1].rating = (dungeonRatingList[1].value / dungeonRatingList[1].maxValue) * tierUpWeight[1].weight;
				
				// KILL CHAMP
				dungeonRatingList[2].count = 0.0f;
				dungeonRatingList[2].value = (float) gameControl.dungeon.stats.killedEnemies[1];
				dungeonRatingList[2].maxValue = (float) gameControl.dungeon.stats.totalEnemies[1];
				dungeonRatingList[2].countSpeed = dungeonRatingList[2].value;
				if (dungeonRatingList[2].countSpeed < 10) {
						dungeonRatingList[2].countSpeed = 10;
				}
				tierUpRatingMax += tierUpWeight[2].weight;
				dungeonRatingList[2].rating = (dungeonRatingList[2].value / dungeonRatingList[2].maxValue) * tierUpWeight[2].weight;
				
				// KILL RARE
				dungeonRatingList[3].count = 0.0f;
				dungeonRatingList[3].value = (float) gameControl.dungeon.stats.killedEnemies[2];
				dungeonRatingList[3].maxValue = (float) gameControl.dungeon.stats.totalEnemies[2];
				dungeonRatingList[3].countSpeed = dungeonRatingList[3].value;
				if (dungeonRatingList[3].countSpeed < 10) {
						dungeonRatingList[3].countSpeed = 10;
				}
				tierUpRatingMax += tierUpWeight[3].weight;
				dungeonRatingList[3].rating = (dungeonRatingList[3].value / dungeonRatingList[3].maxValue) * tierUpWeight[3].weight;
				
				// KILL BOSS
				dungeonRatingList[4].count = 0.0f;
				dungeonRatingList[4].value = (float) gameControl.dungeon.stats.killedEnemies[3];
				dungeonRatingList[4].maxValue = (float) gameControl.dungeon.stats.totalEnemies[3];
				dungeonRatingList[4].countSpeed = dungeonRatingList[4].value;
				if (dungeonRatingList[4].countSpeed < 10) {
						dungeonRatingList[4].countSpeed = 10;
				}
				tierUpRatingMax += tierUpWeight[4].weight;
				dungeonRatingList[4].rating = (dungeonRatingList[4].value / dungeonRatingList[4].maxValue) * tierUpWeight[4].weight;
				
				// DAMAGE
				dungeonRatingList[5].count = 0.0f;
				
				// The damage score weighs weighted kills against attacks made and hits taken. A is
				// all attacks plus 1. B is a hit weight rising from 0.5 towards 1 as ranged
				// attacks dominate. D is 1 plus kills weighted 1, 3, 10 and 20 by tier, and E is 1
				// plus weighted hits per D.
				float damStatA = gameControl.dungeon.stats.attackMelee  + gameControl.dungeon.stats.attackRanged + 1;
				float damStatB = 0.5f + (gameControl.dungeon.stats.attackRanged / damStatA / 2);
				
				int damStatD = 1;
				damStatD += gameControl.dungeon.stats.killedEnemies[0];
				damStatD += gameControl.dungeon.stats.killedEnemies[1] * 3;
				damStatD += gameControl.dungeon.stats.killedEnemies[2] * 10;
				damStatD += gameControl.dungeon.stats.killedEnemies[3] * 20;
				
				float damStatE = ((damStatB * ((float) gameControl.dungeon.stats.gotHitMelee + (float) gameControl.dungeon.stats.gotHitRanged + 1f) + ((float) gameControl.dungeon.stats.gotHitTileEffect)) / damStatD) + 1;
				
				// Worked example: 90 melee and 9 ranged attacks give A 100 and B 0.545; kills 40,
				// 2, 1, 0 give D 57; 10 melee, 4 ranged and 2 tile hits give E = (0.545 × 15 + 2)
				// / 57 + 1 ≈ 1.18; F = 57 / 100 / 1.18 ≈ 0.48.
				float damStatF = Mathf.Clamp(damStatD / damStatA / damStatE, 0.1f, 2.0f);
				
				// Because F is clamped to 0.1..2, value runs from 5 to 100 against a fixed
				// maxValue of 100; the example above gives about 24.
				dungeonRatingList[5].value = damStatF * 50f;
				dungeonRatingList[5].maxValue = 100f;

				// Mathf.Clamp raises values below 10 to 10 and leaves larger ones unchanged, so
				// the damage count takes at most one second; a value of 5 takes half a second.
				dungeonRatingList[5].countSpeed = Mathf.Clamp(dungeonRatingList[5].value, 10, dungeonRatingList[5].value);
				dungeonRatingList[5].rating = (dungeonRatingList[5].value / dungeonRatingList[5].maxValue) * tierUpWeight[5].weight;
				tierUpRatingMax += tierUpWeight[5].weight;
		}

		/// <summary>
		/// Lays out the fixed rectangles in boxSide units around the screen centre, where
		/// Screen.width / 2 is integer division. It runs only from Initialize, so later resolution
		/// changes are not reflected.
		/// </summary>
		void InitGUI() {
				rectButtonLeft = new Rect((Screen.width / 2) - (3.5f * boxSide), 6.5f * boxSide, 2.0f * boxSide, 1.0f * boxSide);
				rectButtonRight = new Rect((Screen.width / 2) + (1.5f * boxSide), 6.5f * boxSide, 2.0f * boxSide, 1.0f * boxSide);
				rectButtonCenter = new Rect((Screen.width / 2) - (1.0f * boxSide), 6.5f * boxSide, 2.0f * boxSide, 1.0f * boxSide);
				rectTierupBg = new Rect(0f, 0f, Screen.width, Screen.height);
				rectTierupDungeonName = new Rect(Screen.width / 2, 0.14f * boxSide, 0f, 0f);
				rectPlayerName = new Rect(Screen.width / 2 - (posPlayername.x * boxSide), posPlayername.y * boxSide, 0f, 0f);
				rectPlayerLvl = new Rect(Screen.width / 2 - (posPlayerLvl.x * boxSide), posPlayerLvl.y * boxSide, 0f, 0f);
				rectPlayerGold = new Rect(Screen.width / 2 - (posPlayerGold.x * boxSide), posPlayerGold.y * boxSide, 0f, 0f);
				rectLevelCap = new Rect(Screen.width / 2 - (posLevelCap.x * boxSide), posLevelCap.y * boxSide, 0f, 0f);
				rectRatingBar = new Rect(Screen.width / 2 - 4.0f * boxSide, 1.6f * boxSide, 8.0f * boxSide, 1.0f * boxSide);
				rectWinGoldIcon = new Rect((Screen.width / 2) - (1.0f * boxSide), 2.33f * boxSide, 0.5f * boxSide, 0.5f * boxSide);
				rectWinGoldGet = new Rect(Screen.width / 2, 2.4f * boxSide, 0f, 0f);
			
				// Three stats rows from statsLine downwards, 0.35 units apart; with statsLine 3
				// and boxSide 135 the rows sit at y 405, 452.25 and 499.5.
				float rY = statsLine;
				for (int i = 0; i < rectStatsTitle.Length ; i++) {
						rectStatsTitle[i] = new Rect(Screen.width / 2 - (2.0f * boxSide), rY * boxSide, 0f, 0f);
						rectStatsResult[i] = new Rect(Screen.width / 2 + (0.6f * boxSide), rY * boxSide, 0f, 0f);
						rY += 0.35f;
				}
				// rectCompleted and rectRewardWin describe the same 8 by 4 unit box, centred
				// horizontally and 2.5 units from the top.
				rectCompleted = new Rect(Screen.width / 2 - (8.0f * boxSide) / 2, 2.5f * boxSide, 8 * boxSide, 4 * boxSide);
				
				rectLine = new Rect(Screen.width / 2 - (5.0f * boxSide), posLine * boxSide, 10.0f * boxSide, boxSide / 16f);
				
				rectRewardItem = new Rect(Screen.width / 2 + (posRewardItem.x * boxSide), posRewardItem.y * boxSide, 0f, 0f);
				rectRewardText = new Rect((Screen.width / 2) + posRewardText.x * boxSide, posRewardText.y * boxSide, 0f, 0f);
				rectRewardIconBig = new Rect(Screen.width / 2 + (posRewardIcon.x * boxSide), posRewardIcon.y * boxSide, boxSide, 2.0f * boxSide);
				// The small icon is one unit tall and moved down half a unit, so it sits centred
				// in the space the two-unit big icon would take.
				rectRewardIconSmall = new Rect(Screen.width / 2 + (posRewardIcon.x * boxSide), (posRewardIcon.y + 0.5f) * boxSide, boxSide, boxSide);
				
				rectRewardWin = new Rect(Screen.width / 2 - (4.0f * boxSide), 2.5f * boxSide, 8 * boxSide, 4 * boxSide);
				
		}

	

}
