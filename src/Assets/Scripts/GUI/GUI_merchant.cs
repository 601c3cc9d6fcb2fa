/*
 * Runs the merchant store window. It keeps one paged, 30-cell stock per merchant type, refills
 * that stock from treasure classes when the player's level exceeds the stock's level, and lets the
 * player buy by dragging stock onto the inventory window. Initialize must run first, because it
 * builds storeList and the layout; OpenStore then selects the store and its artwork. Update turns
 * left-button presses into hold-for-info, drag-to-buy or close actions. OnGUI rebuilds the layout
 * each frame, draws the stock, and runs the identify, potion-fill and repair buttons, which all
 * charge inventoryControl.gold; the two share mouseItem, bagNumber and the press and drag flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_merchant : MonoBehaviour {

	[Header("Identify Cost")]
	public int identifyCostOne;
	
	[Header("Bitmap")]
	public Texture2D texBlacksmith,texHealer,texTrader,texCraft;
	public Texture2D texBgIdentify,texBgSlots,texBgCraftSlots;
	/// <summary>
	/// Header artwork, like texInfo below, is chosen per merchant type in OpenStore.
	/// </summary>
	private Texture2D texTopWindow;
	private Texture2D texBotWindow;
	public Texture2D texBtCraft;
	public Texture2D texBagSwitchLeft,texBagSwitchRight;
	public Texture2D texIdentifyAll,texIdentify,texIdentifyOn;
	private Texture2D texIdentifyOne;
	public Texture2D texFillPotion;
	public Texture2D texRepair,texRepairOn;
	private Texture2D texRepairOne;
	public Texture2D texRepairAll;
	public Texture2D texDisabled,texDisabledBig;
	public Texture2D texBtInfo, texBtInfoStrong;
	private Texture2D texInfo;
	public Texture2D texInfoSmith, texInfoIdentify, texInfoHealer, texInfoGambler;

	/// <summary>
	/// Set by pressing the top-left info button. While true, OnGUI draws texInfo over the window
	/// and Update only waits for a mouse release to clear it.
	/// </summary>
	private bool infoActive;

	public Rect rectWindow;
	public Rect rectWinBag;
	private Rect rectBagSwitchLeft,rectBagSwitchRight;
	private Rect rectFunctionLeft,rectFunctionRight,rectFunctionCenter;
	/// <summary>
	/// Layout in cell units: InitGUI multiplies x, y and width by boxSide and reuses width as the
	/// height, so every button is square.
	/// </summary>
	public Rect posBagSwitchLeft, posBagSwitchRight;
	public Rect posFunctionLeft,posFunctionRight,posFunctionCenter;
	/// <summary>
	/// Fraction of boxSide used as the font size of customStyles[7], the style used for price
	/// labels.
	/// </summary>
	public float editFontSize;
	public float fontSsizeHeader;
	public Color colorHeader;
	public Vector2 posHeader;
	private Rect rectTextFunctionLeft,rectTextFunctionRight;

	public eMerchantType merchantType;

	private Rect[] rectBag; //30 cells, reserved for merchant

	/// <summary>
	/// One StoreClass per eMerchantType, indexed by the enum's int value, so each merchant keeps
	/// its stock between visits. Each bag is a list of 30-cell pages.
	/// </summary>
	private StoreClass[] storeList;

	public int bagNumber; //current bag page, browsed with arrows

	/// <summary>
	/// Side of one grid cell in pixels; every rectangle on this window is scaled by it.
	/// </summary>
	private float boxSide;
	public GUISkin guiSkinIblis;
	public bool guiActive;
	private floorLoot lootControl;
	private trade_control tradeControl;
	private item_info infoControl;

	private Game_Control gameControl;
	private GUI_Inventory inventoryControl;
	private item_control itemControl;
	public Player_Control playerControl;
	
	//mouse controls
	public bool waitMouseUp;
	/// <summary>
	/// mouseDown means a stock item is pressed but has not moved yet; mouseDrag means it moved past
	/// half a cell and has been taken off its page until release.
	/// </summary>
	private bool mouseDown;
	private bool mouseDrag;
	private Vector2 initMousePos;
	private Vector2 mousePos;
	private float mouseDownStart;
	/// <summary>
	/// The waitFor flags make the info popup and then the compare popup fire at most once each per
	/// press, in that order.
	/// </summary>
	private bool waitForMouseDownInfo;
	private float mouseDownInfo;
	private bool waitForMouseDownCompare;
	private float mouseDownCompare;

	public bool repairMode;
	public int repair1Cost;
	/// <summary>
	/// Passed to item_info with every popup: gambler for the gambler store, merchant for the other
	/// three types.
	/// </summary>
	private eItemFrom itemFrom;
	public bool identifyMode;
	/// <summary>
	/// The stock item under the current press or drag; null when nothing is held.
	/// </summary>
	public ItemClass mouseItem;

	public void Initialize() {
		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		gameControl = InstanceFinder.Find<Game_Control>();
		infoControl = InstanceFinder.Find<item_info>();
		lootControl = InstanceFinder.Find<floorLoot>();
		tradeControl = InstanceFinder.Find<trade_control>();
		itemControl = InstanceFinder.Find<item_control>();
		playerControl = InstanceFinder.Find<Player_Control>();


		// One store per enum name, so a new eMerchantType value gets its own store. Each store
		// starts with an empty, non-null page list.
		storeList = new StoreClass[System.Enum.GetNames(typeof(eMerchantType)).Length];
		for (int i = 0; i < storeList.Length; i++) {
			storeList[i] = new StoreClass();
			storeList[i].bag = new List<ItemClass[]>();
		}
		bagNumber = 0;

		// InitGUI sets boxSide from the screen height. The hold durations are read once here, so
		// later changes in gameControl are not picked up.
		InitGUI();
		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;
	}

	/// <summary>
	/// Selects the store for the NPC's merchant type and refills it only when its stored level is
	/// below playerLevel; otherwise the previous stock is shown again.
	/// </summary>
	public void OpenStore(NPC npc, int playerLevel) {
		merchantType = npc.merchant.type;
		switch (merchantType) {
			case eMerchantType.blacksmith:
				texInfo = texInfoSmith;
				texTopWindow = texBlacksmith;
				itemFrom = eItemFrom.merchant;
				break;
			case eMerchantType.gambler:
				texInfo = texInfoGambler;
				texTopWindow = texTrader;
				itemFrom = eItemFrom.gambler;
				break;
			case eMerchantType.healer:
				texInfo = texInfoHealer;
				texTopWindow = texHealer;
				itemFrom = eItemFrom.merchant;
				break;
			case eMerchantType.identifier:
				texInfo = texInfoIdentify;
				texTopWindow = texBgIdentify;
				itemFrom = eItemFrom.merchant;
				break;
		}
		// The healer restores the player to full life on opening, and plays the sound only if some
		// life was missing.
		if (merchantType == eMerchantType.healer  && playerControl.life < playerControl.lifeMax) {
			playerControl.life = playerControl.lifeMax;
			gameControl.SfxPlay(eUIsoundType.fullHealing, eUIspeakerType.ambient);
		}
		// A refill replaces the whole bag, so any stock left unbought at the previous level is
		// discarded.
		if (storeList[(int)merchantType].bag == null || storeList[(int)merchantType].level < playerLevel) {
			storeList[(int)merchantType].level = playerLevel;
			// fill bag with new stuff if it is empty (or new level)
			List<ItemClass> newItems = new List<ItemClass>();
			MerchantEditor merchant = npc.merchant;
			if (merchant.TC != null && merchant.TC.Length > 0) {
				for (int i = 0; i < merchant.TC.Length; i++) {
					TreasureClass[] tcs = itemControl.treasureType[(int)merchant.TC[i].type];
					// Picks a tier in proportion to level over 40. With level 20, no bonus and 8
					// classes: floor(20/40*8) = 4. With level 50: 10, clamped to index 7.
					int lvlPos = Mathf.Clamp(Mathf.FloorToInt((storeList[(int)merchantType].level + merchant.itemLvlBonus) / 40f * tcs.Length), 0, tcs.Length - 1);	//40lvl is a max effective level
					// The class is copied so that fromStore is set on a fresh instance, and the
					// shared entry in itemControl.treasureType stays unchanged.
					TreasureClass copyTC = this.CopyTC(tcs[lvlPos]);
					copyTC.fromStore = true;
					// Each entry is rolled picks times; a roll can return an empty list, which
					// adds nothing.
					for (int j = 0; j < npc.merchant.TC[i].picks; j++) {
						List<ItemClass> loot = itemControl.ItemDrop(copyTC, storeList[(int)merchantType].level + merchant.itemLvlBonus, true);
						if (loot.Count > 0) {
							newItems.AddRange(loot);
						}
					}

				}
			}
			storeList[(int)merchantType].bag = new List<ItemClass[]>();
			storeList[(int)merchantType].bag.Add(new ItemClass[30]);
			bagNumber = 0;
			for (int i = 0; i < newItems.Count; i++) {
				// Stock is sold at full durability and flagged fromMerchant. Gambler stock stays
				// unidentified, so its gambler price applies.
				newItems[i].durability = newItems[i].maxDurability;
				newItems[i].fromMerchant = true;
				if (merchantType != eMerchantType.gambler) {
					newItems[i] = itemControl.IdentifyItem(newItems[i]);
				}
				// Without a position, Drop2Bag fills the first free cell and appends pages as
				// needed, advancing bagNumber. The reset below returns the view to the first page.
				Drop2Bag(newItems[i]);
			}
			bagNumber = 0;
		}
	}

	/// <summary>
	/// Reads the left mouse button while the store is open. A press on a stock cell starts
	/// mouseDown; holding it shows popups, moving it starts a drag, and the release either buys,
	/// returns the item, or, if there was no drag, shows its info.
	/// </summary>
	void Update () {
		if (guiActive) {
			if (waitMouseUp) {
				if (Input.GetMouseButton(0)) {
					if (Input.GetMouseButtonUp(0)) {
					waitMouseUp = false;
					}
					return;
				} else {
					waitMouseUp = false;
				}
			}

			if (infoActive) {
				if (Input.GetMouseButtonUp(0)){
					infoActive = false;
				}
			} else {
				if (mouseDown || mouseDrag) {
					//constant
					if (mouseDown) {
						// Holding past mouseDownInfo seconds opens the info popup. Holding past
						// mouseDownCompare then reopens it in compare mode.
						if (waitForMouseDownInfo && Time.time-mouseDownStart>mouseDownInfo) {
							waitForMouseDownInfo = false;
							waitForMouseDownCompare = true;
							infoControl.ShowItemInfo(mouseItem, itemFrom);
							infoControl.toggleInfo(true);
						}
						if (waitForMouseDownCompare && Time.time-mouseDownStart>mouseDownCompare) {
							waitForMouseDownCompare = false;
							infoControl.ShowItemInfo(mouseItem, itemFrom,true);
							infoControl.toggleInfo(true);
						}
						// Moving more than half a cell from the press point starts a drag. The
						// item is nulled in every cell of the page that holds it, which clears
						// both halves of a big item.
						if (Vector2.Distance(initMousePos,MousePosGUI()) > boxSide*0.5f) {
							infoControl.toggleInfo(false);
							gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
							//the item is drag from bag
							for (int i = 0; i < storeList[(int)merchantType].bag[bagNumber].Length; i++) {
								if (storeList[(int)merchantType].bag[bagNumber][i] == mouseItem) {
									storeList[(int)merchantType].bag[bagNumber][i] = null;
								}
							}
							mouseDrag = true;
							mouseDown = false;
						}
					}
					

					

					//UP:
					if (Input.GetMouseButtonUp(0)) {
						if (mouseDrag) {
							if (inventoryControl.rectWindow.Contains(MousePosGUI())) {
								//working with market
								//buy item
								int price = mouseItem.priceBuy;
								if (merchantType == eMerchantType.gambler && !mouseItem.identified) {
									price = mouseItem.priceGambler;
								}
								if (!mouseItem.resold) {
									price = (int)(price * playerControl.barter);
								}
								if (inventoryControl.gold >= price) {
									inventoryControl.gold -= price;
									// Every bought item is identified before it is placed, gambler
									// items included.
									mouseItem = itemControl.IdentifyItem(mouseItem);
									gameControl.SfxPlay(eUIsoundType.tradeBuy, eUIspeakerType.ambient);
									//where to place
									if (inventoryControl.rectWinBody.Contains(MousePosGUI())) {
										if (playerControl.checkItem(mouseItem)) {
											// Drop2Body returns the item that held the slot. If
											// there was one, it goes back onto the body and the
											// new item goes to the bag, or to the floor at the
											// player's feet when the bag is full.
											ItemClass oldItem = inventoryControl.Drop2Body(mouseItem);
											//if this slot was full before put it back to bag
											if (oldItem != null) {
												inventoryControl.Drop2Body(oldItem);
												if (!inventoryControl.Drop2Bag(mouseItem)) {
													gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
													lootControl.addToFloor(mouseItem,playerControl.transform.position);
												}
											} else {
												// AddItem is called only when the item filled an
												// empty slot.
												playerControl.AddItem(mouseItem);
											}
										} else {
											if (!inventoryControl.Drop2Bag(mouseItem)) {
												gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
												lootControl.addToFloor(mouseItem,playerControl.transform.position);
											}
										}
									} else if (inventoryControl.rectWinBag.Contains(MousePosGUI())) {
										// Over the inventory bag, the item aims for the cell under
										// the pointer.
										if (!inventoryControl.Drop2Bag(mouseItem,MousePosGUI())) {
											gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
											lootControl.addToFloor(mouseItem,playerControl.transform.position);
										}
									} else {
										if (!inventoryControl.Drop2Bag(mouseItem)) {
											gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
											lootControl.addToFloor(mouseItem,playerControl.transform.position);
										}
									}
								} else {
									gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient);
									// Too little gold sends the item back to stock, into the first
									// free cell rather than its old one.
									Drop2Bag(mouseItem);
								}

							} else {
								//return to store
								Drop2Bag(mouseItem);
							}
							// Runs after every drag release, whether the item was bought or
							// returned.
							gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
							mouseItem = null;
							mouseDrag = false;
							mouseDown = false;
							infoControl.toggleInfo(false);

						} else {
							//one click
							if (mouseItem != null) {
								infoControl.ShowItemInfo(mouseItem, itemFrom, false);
								infoControl.toggleInfo(true);
							
							}
							mouseDrag = false;
							mouseDown = false;
						}
					}


					//click on item down:
				} else if (Input.GetMouseButtonDown(0)) {
					// Starts timing for hold-for-info on every press, including presses outside
					// stock cells.
					mouseDownStart = Time.time;
					waitForMouseDownInfo = true;
					mousePos = MousePosGUI();
					if (rectWindow.Contains(mousePos)) {
						// The top-left cell of the window is the info button.
						if (new Rect(0,0,boxSide,boxSide).Contains(mousePos)) {
							//info button
							infoActive = true;
							infoControl.toggleInfo(false);
							mouseItem = null;

						} else if (rectWinBag.Contains(mousePos)) {
							//one of the items
							Vector2 tempPos = new Vector2(mousePos.x,mousePos.y-2*boxSide);
							// Cell index is column + row*5 inside the bag area. With boxSide 100
							// and the pointer at (250, 430): the offset y is 230, so column 2, row
							// 2, index 12.
							int pos = (Mathf.FloorToInt(tempPos.x / boxSide)) + (Mathf.FloorToInt(tempPos.y / boxSide))*5;
							if (storeList[(int)merchantType].bag[bagNumber][pos] != null) {
								mouseItem = storeList[(int)merchantType].bag[bagNumber][pos];
								initMousePos = mousePos;
								mouseDown = true;
							} else {
								infoControl.toggleInfo(false);
								mouseItem = null;
								// An empty cell ends the frame without starting a press.
								return;
							}
						} else {
							//bag arrows or char button
							mouseItem = null;
						}
					} else if (inventoryControl.guiActive && inventoryControl.rectWindow.Contains(mousePos)) {
						mouseItem = null;
					} else {
						// A click anywhere else closes both windows and, in the hub level, saves
						// the game.
						mouseItem = null;
						gameControl.setGUI(eGuiMode.inventory,false);
						gameControl.setGUI(eGuiMode.merchant,false);
						infoControl.toggleInfo(false);
						if (gameControl.dungeon.type == eLevelType.hub) {
							gameControl.SaveGame();
						}
					}

				}
			}
		}
	}

	/// <summary>
	/// Input.mousePosition counts y up from the bottom while GUI rectangles count down from the
	/// top, so y is flipped.
	/// </summary>
	private Vector2 MousePosGUI() {
		return new Vector2(Input.mousePosition.x,Screen.height-Input.mousePosition.y);
	}

	/// <summary>
	/// Puts an item on the current page of the current store. A big item takes two cells in one
	/// column, at index and index+5. The default zero pos means no target cell; a target that is
	/// taken, or that cannot fit a big item, falls through to the first-free-cell search.
	/// </summary>
	public bool Drop2Bag(ItemClass newItem, Vector2 pos = new Vector2()) {
		if (newItem == null) {
			return false;
		}
		if (storeList[(int)merchantType].bag == null) {
			storeList[(int)merchantType].bag = new List<ItemClass[]>();
		}
		if (storeList[(int)merchantType].bag.Count == 0) {
			storeList[(int)merchantType].bag.Add(new ItemClass[30]);
		}
		// Converts a pointer position to a cell index the same way Update does.
		if (pos.x > 0 && pos.y > 0) {
			pos.y = pos.y - 2*boxSide;
			int dropPos1 = (Mathf.FloorToInt(pos.x / boxSide)) + (Mathf.FloorToInt(pos.y / boxSide))*5;
			if (storeList[(int)merchantType].bag[bagNumber][dropPos1] == null) {
				if (newItem.invBig) {
					// A big item tries the cell below first, which rules out the bottom row (25
					// and up), and then the cell above, which rules out the top row.
					if (dropPos1 < 25 && storeList[(int)merchantType].bag[bagNumber][dropPos1+5] == null) {
						//ok
						storeList[(int)merchantType].bag[bagNumber][dropPos1] = newItem;
						storeList[(int)merchantType].bag[bagNumber][dropPos1+5] = newItem;
						return true;
					} else if (dropPos1 > 4 && storeList[(int)merchantType].bag[bagNumber][dropPos1-5] == null) {
						//ok
						storeList[(int)merchantType].bag[bagNumber][dropPos1] = newItem;
						storeList[(int)merchantType].bag[bagNumber][dropPos1-5] = newItem;
						return true;
					}
				} else {
					storeList[(int)merchantType].bag[bagNumber][dropPos1] = newItem;
					return true;
				}

			}
		}
		
		int bagCounter = 0;
		do {
			//find empty place
			for (int j = 0; j < 6; j++) {
				for (int i = 0; i < 5; i++) {
					if (storeList[(int)merchantType].bag[bagNumber][j*5+i] == null) {
						if (newItem.invBig) {
							if (j < 5  && storeList[(int)merchantType].bag[bagNumber][(j+1)*5+i] == null) {	//1 line free
								//ok
								storeList[(int)merchantType].bag[bagNumber][j*5+i] = newItem;
								storeList[(int)merchantType].bag[bagNumber][(j+1)*5+i] = newItem;
								return true;
							}
							
						} else {
							storeList[(int)merchantType].bag[bagNumber][j*5+i] = newItem;
							return true;
						}
					}
				}
			}

			//create new bag if no place
			bagNumber++;
			storeList[(int)merchantType].bag.Add(new ItemClass[30]);
		} while(bagCounter < 10);
		return false;
	}

	/// <summary>
	/// Shortens amounts for labels with one optional decimal: 999 stays "999", 1500 becomes "1.5K",
	/// 1999 becomes "2K", and 2345678 becomes "2.3M".
	/// </summary>
	private string GoldToString(int gold) {
		string str = gold.ToString();
		if (gold>999 && gold<1000000) {
			str = string.Format("{0:0.#}K",gold/1000f);
		} else if (gold>999999) {
			str = string.Format("{0:0.#}M",gold/1000000f);
		}
		return str;		
	}

	/// <summary>
	/// Draws the store and runs its buttons each frame while it is open, and keeps the inventory
	/// window switched on alongside it. InitGUI runs on every call, so the layout follows changes
	/// in screen size.
	/// </summary>
	void OnGUI() {
		if (guiActive) {
			GUI.skin = guiSkinIblis;

			GUI.depth = 5;

			if (!gameControl.guiInfo[(int)eGuiMode.inventory].on) {
				gameControl.setGUI(eGuiMode.inventory,true);
			}
			
			InitGUI();
			//////main window//////
			GUI.color = Color.white; //store window filler
			GUI.DrawTexture(new Rect(0,Screen.height-5*boxSide,5*boxSide,5*boxSide),texBgSlots,ScaleMode.StretchToFill, true);
			GUI.DrawTexture(new Rect(0,0,5*boxSide,5*boxSide), texTopWindow,ScaleMode.StretchToFill, true);

			GUI.color = Color.white;
			GUI.skin.customStyles[7].fontSize = (int)(boxSide*editFontSize);

			//gui:
			//function right:
			if (merchantType == eMerchantType.identifier) {
				// The identify-all cost is every unidentified inventory item at identifyCostOne
				// each. Red marks an unaffordable total, but the button still works, because
				// IdentifyAll charges item by item.
				int costAll = inventoryControl.GetCountIdentify()*identifyCostOne;
				if (costAll > 0) {
					GUI.color = Color.white;
					if (costAll > inventoryControl.gold) {
						GUI.color = Color.red;
					}
					GUI.Label(rectTextFunctionRight, GoldToString(costAll), "bold_center");
					GUI.color = Color.white;
					if (GUI.Button(rectFunctionRight, texIdentifyAll, "button")) {
						IdentifyAll();
					}
				}
			}
			//function left:
			if (merchantType == eMerchantType.identifier && inventoryControl.GetCountIdentify() > 0) {
				// The left button toggles single-identify mode, which is mirrored into
				// inventoryControl with identifyFromSkill cleared. Turning it on needs strictly
				// more gold than one fee.
				if (!identifyMode) {
					if (GUI.Button(rectFunctionLeft,texIdentify, "button")) {
						if (inventoryControl.gold > identifyCostOne) {
							identifyMode = true;
							inventoryControl.identifyMode = true;
							inventoryControl.identifyFromSkill = false;
						} else {
							gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient);
						}
					}
				} else {
					GUI.Label(rectTextFunctionLeft, identifyCostOne.ToString(), "bold_center");
					if (GUI.Button(rectFunctionLeft, texIdentifyOn,"button")) {
						identifyMode = false;
						inventoryControl.identifyMode = false;
						inventoryControl.identifyFromSkill = false;
					}
				}
			}

			//function center: healing potion fill
			if (merchantType == eMerchantType.healer) {
				// The fill cost uses the right-hand text position, but its button sits in the
				// center slot.
				int allFill = GetCostFillPotion();
				if (allFill>0) {

					GUI.color = Color.white;
					if (allFill > inventoryControl.gold) {
						GUI.color = Color.red;
					}
					GUI.Label(rectTextFunctionRight, GoldToString(allFill), "bold_center");
					GUI.color = Color.white;
					if (GUI.Button(rectFunctionCenter,texFillPotion, "button")) {
						FillPotion();
						// The potion bar is refreshed after filling so the HUD shows the new
						// potion life.
						playerControl.updatePotionBar();
					}
				}
			}

			//function right:
			if (merchantType == eMerchantType.blacksmith) {
				// Shown only when some equipped item is missing durability, priced by
				// GetCostRepairAll.
				int repairOneAll = GetCostRepairAll();
				if (repairOneAll > 0) {
					GUI.color = Color.white;
					if (repairOneAll > inventoryControl.gold) {
						GUI.color = Color.red;
					}
					GUI.Label(rectTextFunctionRight, GoldToString(repairOneAll), "bold_center");
					GUI.color = Color.white;
					if (GUI.Button(rectFunctionRight,  texRepairAll, "button")) {
						RepairAll();
					}
				}
			}
			//function left:
			if (merchantType == eMerchantType.blacksmith) {
				// The left button toggles repair mode, which is mirrored into inventoryControl.
				// While it is on, repair1Cost and a pulsing hint are shown; repair1Cost is a
				// public field that is not computed here.
				if (!repairMode) {
					if (GUI.Button(rectFunctionLeft,  texRepair, "button")) {
						repairMode = true;
						inventoryControl.repairMode = true;
						
					}
				} else {
					GUI.color = Color.white;
					if (repair1Cost > inventoryControl.gold) {
						GUI.color = Color.red;
					}
					GUI.Label(rectTextFunctionLeft, GoldToString(repair1Cost), "bold_center");
					// Alpha is (sin(3t)+2)/3, which swings between 1/3 and 1.
					GUI.color = new Color(0.8f,0.8f,0.8f,(Mathf.Sin(Time.time*3)+2f)/3);
					GUI.Label(new Rect(2.9f*boxSide,0.5f*boxSide,0,0), "tap & hold on item to repair","bold_center");
					if (GUI.Button(rectFunctionLeft,  texRepairOn, "button")) {
						repairMode = false;
						inventoryControl.repairMode = false;
					}
					GUI.color = Color.white;
				}
			}
			
			// Page arrows appear only when there are several pages and a page exists in that
			// direction.
			if (storeList[(int)merchantType].bag.Count > 1 && bagNumber > 0 && GUI.Button(rectBagSwitchLeft,texBagSwitchLeft, "button")) {
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
				bagNumber--;
			}
			if (storeList[(int)merchantType].bag.Count > 1 && bagNumber < storeList[(int)merchantType].bag.Count-1 && GUI.Button(rectBagSwitchRight,texBagSwitchRight, "button")) {
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
				bagNumber++;
			}


			// Draws every occupied cell of the current page; a dragged item is absent because
			// Update removed it.
			for (int i = 0; i < 30; i++) {
            	if (storeList[(int)merchantType].bag[bagNumber][i] != null) {
					// The shown price always includes barter, and at the gambler every item shows
					// priceGambler.
					int price = (int)(storeList[(int)merchantType].bag[bagNumber][i].priceBuy*playerControl.barter);
					if (merchantType == eMerchantType.gambler) {
						price = (int)(storeList[(int)merchantType].bag[bagNumber][i].priceGambler*playerControl.barter);
					}
            		if (storeList[(int)merchantType].bag[bagNumber][i].invBig) {
            			// A big item is drawn once, from its top cell, as a rectangle two cells
            			// high. Its lower cell fails the i+5 check and is skipped.
            			if (i < 25 && storeList[(int)merchantType].bag[bagNumber][i+5] == storeList[(int)merchantType].bag[bagNumber][i]) {
	            			if (storeList[(int)merchantType].bag[bagNumber][i] == mouseItem) {
								GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2), tradeControl.texSlotTypeBigSelected[(int)storeList[(int)merchantType].bag[bagNumber][i].quality]);
	            			} else {
	            				GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2), tradeControl.texSlotTypeBig[(int)storeList[(int)merchantType].bag[bagNumber][i].quality]);
	            			}
	            			GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2), storeList[(int)merchantType].bag[bagNumber][i].icon);
	            			if (!storeList[(int)merchantType].bag[bagNumber][i].identified) {
	            				// The unknown overlay is one cell high and centered on the
	            				// two-cell item.
	            				GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y+boxSide/2,boxSide,boxSide), tradeControl.texUnknown);
	            			}
	            			// A dimming overlay marks items the player cannot afford.
	            			if (price > inventoryControl.gold) {
								GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2), texDisabledBig);
	            			}
						}
            		} else {
						if (storeList[(int)merchantType].bag[bagNumber][i] == mouseItem) {
							GUI.DrawTexture(rectBag[i], tradeControl.texSlotTypeSelected[(int)storeList[(int)merchantType].bag[bagNumber][i].quality]);
						} else {
							GUI.DrawTexture(rectBag[i], tradeControl.texSlotType[(int)storeList[(int)merchantType].bag[bagNumber][i].quality]);
						}
						GUI.DrawTexture(rectBag[i], storeList[(int)merchantType].bag[bagNumber][i].icon);
						if (!storeList[(int)merchantType].bag[bagNumber][i].identified) {
							GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide), tradeControl.texUnknown);
						}
						if (price > inventoryControl.gold) {
							GUI.DrawTexture(rectBag[i], texDisabled);
						}
            		}
            	} //if null
			}

			// With hints enabled, the info button blinks using the strong texture.
			if (!gameControl.gameSettings.showHints) {
				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide), texBtInfo,ScaleMode.StretchToFill, true);
			} else {
				float blinkLight = (Mathf.Sin(Time.time*5)+2f)/3;
				GUI.color = new Color(blinkLight,blinkLight,blinkLight,1);
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide), texBtInfoStrong,ScaleMode.StretchToFill, true);
			}
			GUI.color = Color.white;

			//////////////////////////
			///////info window (on top)
			if (infoActive) {
				GUI.color = Color.white;
				// The info overlay is eight cells wide and spans the full screen height.
				GUI.DrawTexture(new Rect(0,0,boxSide*8,Screen.height), texInfo,ScaleMode.StretchToFill, true);
			}

			//////////////////////////
			///////drag icon window (on top)
			if (mouseDrag) {
				// The dragged icon is drawn centered on the pointer, at a lower depth so it sits
				// in front.
				GUI.depth = 4;
				if (mouseItem.invBig) {
					GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2,MousePosGUI().y-boxSide,boxSide,boxSide*2), mouseItem.icon);
				} else {
					GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2,MousePosGUI().y-boxSide/2,boxSide,boxSide), mouseItem.icon);
				}
				
			}

		}
	}


	/// <summary>
	/// With force, identifies every unidentified inventory item for free. Without it, charges
	/// identifyCostOne per item and stops at the first item it cannot pay for.
	/// </summary>
	public void IdentifyAll(bool force = false) {
		if (force) {
			//free
			for (int i = 0; i < inventoryControl.bag.Count; i++) {
				for (int j = 0; j < inventoryControl.bag[i].Length; j++) {
					bool doIt = false;
					if (inventoryControl.bag[i][j] != null)
					if (inventoryControl.bag[i][j].invBig) {
						// A big item is handled only from a cell whose j+5 holds the same item,
						// and only when j is below 10; its other cells are skipped.
						if (j<10 && inventoryControl.bag[i][j+5] == inventoryControl.bag[i][j] && inventoryControl.bag[i][j].identified == false) {
							doIt = true;
						}
					} else {
						if (inventoryControl.bag[i][j].identified == false) {
							doIt = true;
						}
					}
					if (doIt) {
                        inventoryControl.bag[i][j] = itemControl.IdentifyItem(inventoryControl.bag[i][j]);
					}
				}
			}

		} else {
			//paid for
			if(inventoryControl.GetCountIdentify() == 0 || inventoryControl.gold < identifyCostOne) {
				gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient);
				return;
			}
			for (int i = 0; i < inventoryControl.bag.Count; i++) {
				for (int j = 0; j < inventoryControl.bag[i].Length; j++) {
					bool doIt = false;
					if (inventoryControl.bag[i][j] != null)
					if (inventoryControl.bag[i][j].invBig) {
						if (j<10 && inventoryControl.bag[i][j+5] == inventoryControl.bag[i][j] && inventoryControl.bag[i][j].identified == false) {
							doIt = true;
						}
					} else {
						if (inventoryControl.bag[i][j].identified == false) {
							doIt = true;
						}
					}
					if (doIt) {
						if (inventoryControl.gold >= identifyCostOne) {
                        inventoryControl.bag[i][j] = itemControl.IdentifyItem(inventoryControl.bag[i][j]);
							inventoryControl.gold -= identifyCostOne;
						} else {
							// Running out of gold midway keeps the items already identified and
							// paid for.
							gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient);
							return;
						}
					}
				}
			}
			gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient);
		}
	}

	/// <summary>
	/// Sips needed = floor(missing / sip size) + 1. With lifeMax 100, pullSize 4 and life 30, a sip
	/// is 25 and 70 is missing, so 2 + 1 = 3 sips.
	/// </summary>
	private int GetCostFillPotion() {
		int potionCost = 0;
		if (playerControl.potion.equiped && playerControl.potion.life < playerControl.potion.lifeMax) {
			ItemClass item = inventoryControl.body[(int)eInvBodyItem.potion];
			int pricePerSip = GetPotionFillCostPerSip(item);
			//how many sips to fill:
			int counter = (int)((playerControl.potion.lifeMax - playerControl.potion.life)/(playerControl.potion.lifeMax/playerControl.potion.pullSize))+1;
			//	fill:
			potionCost = pricePerSip*counter;
		}
		return potionCost;
	}

	/// <summary>
	/// Buys sips one at a time until the potion is counted full or gold runs out, then plays a
	/// sound for success, for lack of money, or both.
	/// </summary>
	private void FillPotion() {
		bool okFill = false;
		bool noMoney = false;
		if (playerControl.potion.equiped && playerControl.potion.life < playerControl.potion.lifeMax) {
			ItemClass item = inventoryControl.body[(int)eInvBodyItem.potion];
			int pricePerSip = GetPotionFillCostPerSip(item);
			//how many sips to fill:
			int counter = (int)((playerControl.potion.lifeMax - playerControl.potion.life)/(playerControl.potion.lifeMax/playerControl.potion.pullSize))+1;
			//	fill:
			for (int i = 0; i < counter; i++) {
				if (inventoryControl.gold >= pricePerSip) {
					// Each paid sip adds lifeMax/pullSize; any overshoot from the last sip is
					// clamped below.
					playerControl.potion.life += playerControl.potion.lifeMax/playerControl.potion.pullSize;
					inventoryControl.gold -= pricePerSip;
					if (inventoryControl.gold < 0) {
						inventoryControl.gold = 0;
					}
					okFill = true;
				} else {
					noMoney = true;
					break;
				}
			}
			if (playerControl.potion.life > playerControl.potion.lifeMax) {
				playerControl.potion.life = playerControl.potion.lifeMax;
			}
			if (okFill) {
				gameControl.SfxPlay(eUIsoundType.fillPotion, eUIspeakerType.ambient);
			}
			if (noMoney) {
				gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient);
			}
		}
		

	}

	/// <summary>
	/// Repairs one item point by point, paying GetRepairCostPerDurability for each point, until it
	/// is full or gold runs short.
	/// </summary>
	public void RepairOne(ItemClass itemToRepair) {
		bool okRepair = false;
		bool fullyRepaired = false;
		int repairCostPerDurability = GetRepairCostPerDurability(itemToRepair);
		// Missing durability is truncated to whole points, and a zero deficit is raised to 1 so at
		// least one paid step runs.
		int counter = (int)(itemToRepair.maxDurability-itemToRepair.durability);
		if (counter == 0) {
			counter = 1;
		}
		for (int i = 0; i < counter; i++) {
			if (inventoryControl.gold >= repairCostPerDurability) {
				itemToRepair.durability++;
				inventoryControl.gold -= repairCostPerDurability;
				if (inventoryControl.gold < 0) {
					inventoryControl.gold = 0;
				}
				okRepair = true;
				if (i == counter-1) {
					fullyRepaired = true;
				}
			} else {
				break;
			}
		}
		if(okRepair) {
			gameControl.SfxPlay(eUIsoundType.repair, eUIspeakerType.ambient);
		}
		// After the last step, durability snaps to the maximum: max 50 at 47.5 gives 2 steps to
		// 49.5, then 50.
		if (fullyRepaired) {
			itemToRepair.durability = itemToRepair.maxDurability;
		}
	}

	/// <summary>
	/// Sums the repair cost over the seven equipped slots that have durability; empty slots and
	/// items with zero maxDurability add nothing.
	/// </summary>
	private int GetCostRepairAll() {
		//repair armor
		int allCost = 0;
		//first equiped wearable:
		List<int> typeGroup = new List<int>();
		typeGroup.Add((int)eInvBodyItem.melee);
		typeGroup.Add((int)eInvBodyItem.ranged);
		typeGroup.Add((int)eInvBodyItem.boots);
		typeGroup.Add((int)eInvBodyItem.gloves);
		typeGroup.Add((int)eInvBodyItem.helm);
		typeGroup.Add((int)eInvBodyItem.shield);
		typeGroup.Add((int)eInvBodyItem.armor);


		for (int i = 0; i < typeGroup.Count; i++) {
			//1. cycle in equiped
			if (inventoryControl.body[typeGroup[i]] != null && inventoryControl.body[typeGroup[i]].maxDurability > 0) {
				int oneCost = GetRepairCostPerDurability(inventoryControl.body[typeGroup[i]]);
				// Missing durability is truncated to whole points, the same step count RepairAll
				// charges for.
				int counter = (int)(inventoryControl.body[typeGroup[i]].maxDurability-inventoryControl.body[typeGroup[i]].durability);
				allCost += oneCost*counter;
			}
		}
		return allCost;
		
	}

	/// <summary>
	/// Repairs the same seven equipped slots as GetCostRepairAll, point by point, and plays one
	/// sound for repairs made and one for running out of money.
	/// </summary>
	private void RepairAll() {
		bool okRepair = false;
		bool noMoney = false;
		//1. charactrer
		List<ItemClass> itemList = new List<ItemClass>();
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.melee]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.ranged]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.boots]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.gloves]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.helm]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.shield]);
		itemList.Add(inventoryControl.body[(int)eInvBodyItem.armor]);

		for (int i = 0; i < itemList.Count; i++) {
			if (itemList[i] != null) {
				int repairCostPerDurability = GetRepairCostPerDurability(itemList[i]);
				int counter = (int)(itemList[i].maxDurability-itemList[i].durability);
				for (int j = 0; j < counter; j++) {
					if (inventoryControl.gold >= repairCostPerDurability) {
						itemList[i].durability++;
						inventoryControl.gold -= repairCostPerDurability;
						if (inventoryControl.gold < 0) {
							inventoryControl.gold = 0;
						}
						okRepair = true;
					} else {
						noMoney = true;
						// The break only ends this item's loop. Later items are still tried, and
						// one with a lower cost per point may still be repaired.
						break;
					}
					// On an item's last step its durability snaps to the maximum, clearing any
					// fractional remainder.
					if (j == counter-1) {
						itemList[i].durability = itemList[i].maxDurability;
					}
				}
			}
		}
		if (okRepair) {
			gameControl.SfxPlay(eUIsoundType.repairAll, eUIspeakerType.ambient);
		}
		if (noMoney) {
			gameControl.SfxPlay(eUIsoundType.tradeNotEnoughMoney, eUIspeakerType.ambient);
		}
	}

	/// <summary>
	/// Cost per point is 80% of the sell price spread over max durability, clamped to 1..100000.
	/// Sell price 500 with max 40 gives 10. Zero max durability returns 0 before the division.
	/// </summary>
	public int GetRepairCostPerDurability(ItemClass item) {
		if (item.maxDurability == 0) {
			return 0;
		}
		return (int)Mathf.Clamp((item.priceSell*0.8f)/item.maxDurability,1,100000); 
	}

	private int GetPotionFillCostPerSip(ItemClass item) {
		// Cost per sip is 20% of the sell price spread over the sips, clamped to 1..100000. Sell
		// price 100 with 4 sips gives 5.
		return (int)Mathf.Clamp((item.priceSell*0.2f)/item.potionPullSize,1,100000); 
	}

	private void InitGUI() {
		// Both operands are ints, so the cell size is truncated: a height of 1080 gives 135, and
		// 1001 gives 125.
		boxSide = Screen.height/8;
		rectWindow = new Rect(0f,0f,5f*boxSide,Screen.height);
		// The stock grid takes rows 2 to 7 of the eight-row height, below the header.
		rectWinBag = new Rect(0,2*boxSide,5*boxSide,6*boxSide);

		rectBagSwitchLeft = new Rect(posBagSwitchLeft.xMin*boxSide,posBagSwitchLeft.yMin*boxSide,posBagSwitchLeft.width*boxSide,posBagSwitchLeft.width*boxSide);
		rectBagSwitchRight = new Rect(posBagSwitchRight.xMin*boxSide,posBagSwitchRight.yMin*boxSide,posBagSwitchRight.width*boxSide,posBagSwitchRight.width*boxSide);
		rectFunctionLeft = new Rect(posFunctionLeft.xMin*boxSide,posFunctionLeft.yMin*boxSide,posFunctionLeft.width*boxSide,posFunctionLeft.width*boxSide);
		rectFunctionRight = new Rect(posFunctionRight.xMin*boxSide,posFunctionRight.yMin*boxSide,posFunctionRight.width*boxSide,posFunctionRight.width*boxSide);
		rectFunctionCenter = new Rect(posFunctionCenter.xMin*boxSide,posFunctionCenter.yMin*boxSide,posFunctionCenter.width*boxSide,posFunctionCenter.width*boxSide);

		// Price labels sit 0.2 cell above their buttons.
		rectTextFunctionLeft = new Rect(posFunctionLeft.xMin*boxSide,posFunctionLeft.yMin*boxSide-0.2f*boxSide,posFunctionLeft.width*boxSide,posFunctionLeft.width*boxSide);
		rectTextFunctionRight = new Rect(posFunctionRight.xMin*boxSide,posFunctionRight.yMin*boxSide-0.2f*boxSide,posFunctionRight.width*boxSide,posFunctionRight.width*boxSide);



		// Cell j*5+i sits at column i, row j+2, matching the index math in Update and Drop2Bag.
		rectBag = new Rect[30];
		for (int j = 0; j < 6; j++) {
			for (int i = 0; i < 5; i++) {
				rectBag[j*5+i].x = i*boxSide;
				rectBag[j*5+i].y = (j+2)*boxSide;
				rectBag[j*5+i].width = boxSide;
				rectBag[j*5+i].height = boxSide;
			}
		}
	}

	/// <summary>
	/// Builds a new TreasureClass instance with the same field values, so the caller can set
	/// fromStore on it without changing the source asset.
	/// </summary>
	private TreasureClass CopyTC(TreasureClass oldTC) {
		TreasureClass newTC = ScriptableObject.CreateInstance<TreasureClass>();
		newTC.name = oldTC.name;
		newTC.id = oldTC.id;
		newTC.nameID = oldTC.nameID;
		newTC.group = oldTC.group;
		newTC.lvl = oldTC.lvl;
		newTC.picks = oldTC.picks;
		newTC.chanceUnique = oldTC.chanceUnique;
		newTC.chanceSet = oldTC.chanceSet;
		newTC.chanceRare = oldTC.chanceRare;
		newTC.chanceMagic = oldTC.chanceMagic;
		newTC.chanceNodrop = oldTC.chanceNodrop;

		newTC.gold = oldTC.gold;
		newTC.goldChance = oldTC.goldChance;

		newTC.treasure = oldTC.treasure;
		newTC.chanceTreasure = oldTC.chanceTreasure;

		newTC.Qlvl = oldTC.Qlvl;
		newTC.autoTcType = oldTC.autoTcType;
		newTC.fromStore = oldTC.fromStore;
		return newTC;
	}

}
