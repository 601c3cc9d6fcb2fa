/*
 * Runs the player's inventory window: a grid of equipped body slots, a 5×3 bag grid with up to
 * three switchable bag pages, gold, durability warnings and tracking of equipped set pieces.
 * Initialize must run first, because it builds the bag and body arrays, finds the other
 * controllers and lays out the rectangles that Update and OnGUI read. Update handles the mouse. A
 * press picks up an item and holding it shows info, then repairs, identifies or compares the item.
 * Dragging lifts the item, and the release decides whether it goes to the body, the bag, the
 * stash, the merchant, the crafting window or the floor. OnGUI draws either the small durability
 * warning overlay or the full window, and it rebuilds the layout from the screen height every time
 * it draws the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_Inventory : MonoBehaviour {

	/// <summary>
	/// Tracks one set asset and the set item IDs of its pieces that are currently equipped;
	/// GetSetProperties turns the ID count into bonuses.
	/// </summary>
	[System.Serializable]
	public struct structEquipedSets{
		public SetItemClass set;
		public List<string> setItemID;
	}

	/// <summary>
	/// One entry per set found under Resources "Data/SetData", filled by Initialize; each ID list
	/// starts empty and changes only through AddSetItem and RemoveSetItem.
	/// </summary>
	[Header("equiped Sets")]
	public structEquipedSets[] equipedSets;

	[Header("Graphics")]
	public Texture2D texWindow;
	public Texture2D[] texBagNumber;
	public Texture2D texIdentifyOn;
	public Texture2D texIdentifyOff;
	public Texture2D texIdentifyInactive;
	public Texture2D[] texIdentifyStage;
	public Texture2D texSellAll;
	public Texture2D texCraftAll;
	public Texture2D texShiftAll;
	public Texture2D texDropAll;
	/// <summary>
	/// Holds whichever bulk-action texture the current mode uses (sell, drop, shift or craft);
	/// OnGUI sets it before it draws the button.
	/// </summary>
	Texture2D texInteractAll;
	public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texInfo;
	/// <summary>
	/// True while the full-height help overlay is shown; Update clears it on the next left-button
	/// release and takes no other input until then.
	/// </summary>
	bool infoActive;

	/// <summary>
	/// Each page is a 15-slot array read as 5 columns by 3 rows (index = column + row*5). A big
	/// item holds the same reference in two slots, index i and i+5, one above the other.
	/// </summary>
	[HideInInspector]
	public List<ItemClass[]> bag;
	/// <summary>
	/// Page currently shown and used for placement. Drop2Bag's fallback search and the bag switch
	/// button move it forward and wrap it at bagNumberMax.
	/// </summary>
	public int bagNumber;
	public int bagNumberMax;

	[HideInInspector]
	public ItemClass[] body;
	public int gold;

	/// <summary>
	/// Durability lost by the held weapon on each attack call to UpdateDurability.
	/// </summary>
	float makeDamDurFactor;
	/// <summary>
	/// Multiplies incoming damage, together with each item's damageWeight, to give the durability
	/// that item loses.
	/// </summary>
	float getDamDurFactor;

	[System.Serializable]
	public struct strDurabilityItems{
		public eInvBodyItem type;
		public float damageWeight;
		public Texture2D texture;
		public Vector2 pos;
	}

	public strDurabilityItems[] durabilityItems;
	public Color colorDurabilityDamaged;
	public Color colorDurabilityHardDamaged;
	bool drawDurabilityWarning;
	public float durabilityItemSize;

	public Vector2 posDurabilityWarning;

	/// <summary>
	/// Size in pixels of one grid cell. InitGUI sets it to Screen.height/8, and every rectangle
	/// below is a multiple of it.
	/// </summary>
	float boxSide;
	[HideInInspector]
	public Rect 	rectWindow;
	Rect 	rectBagSwitch;
		Rect 	rectIdentify;
		Rect 	rectInteractAll;
	public Rect	rectWinBody;
	public Rect rectWinBag;
	Rect[] rectBody;
	Rect[] rectBag;
	Rect[] rectDurabilityItem;
	Rect rectDurabilityWarning;

	public bool repairMode;
	public bool identifyMode;

	public GUISkin guiSkinIblis;

	/// <summary>
	/// Layout values in cell units; InitGUI multiplies each component by boxSide.
	/// </summary>
	public Rect posBagSwitch;
	public Rect posIdentify;
	public Rect posInteractAll;

	public Rect posRelic;
	public Rect posAmulet;
	public Rect posHelm;
	public Rect posPotion;
	public Rect posRanged;
	public Rect posMelee;
	public Rect posArmor;
	public Rect posShield;
	public Rect posRingLeft;
	public Rect posGloves;
	public Rect posBoots;
	public Rect posRingRight;
	public Rect posGold;

	public bool guiActive;
	
	public Player_Control playerControl;
	floorLoot lootControl;
	trade_control tradeControl;
	item_info infoControl;
	Game_Control gameControl;
	playerStats statControl;
	GUI_stash stashControl;
	GUI_merchant merchantControl;
	GUI_crafting craftingControl;
	item_control itemControl;
	/// <summary>
	/// While true, Update ignores all inventory input until the left button is released, so a click
	/// that began elsewhere cannot also act here.
	/// </summary>
	public bool waitMouseUp;
	bool mouseDown;
	float mouseDownStart;

	/// <summary>
	/// Set on press. Once the button has been held longer than mouseDownInfo, the item info is
	/// shown and the compare stage is armed.
	/// </summary>
	bool waitForMouseDownInfo;
	float mouseDownInfo;
	
	/// <summary>
	/// Armed after the info stage. After mouseDownCompare the held item is repaired, identified or
	/// compared, depending on the active mode.
	/// </summary>
	bool waitForMouseDownCompare;
	float mouseDownCompare;

	/// <summary>
	/// Must run before Update or OnGUI, since both use the arrays, the controller references and
	/// the layout it sets up.
	/// </summary>
	public void Initialize(){
		// Every set asset found gets one slot with an empty equipped-ID list, so a set with no
		// entry here can never give bonuses.
		SetItemClass[] sets = Resources.LoadAll<SetItemClass>("Data/SetData");
		equipedSets = new structEquipedSets[sets.Length];
		for (int i = 0; i < equipedSets.Length; i++) {
			structEquipedSets newSet;
			newSet = new structEquipedSets();
			newSet.set = sets[i];
			newSet.setItemID = new List<string>();
			equipedSets[i] = newSet;
		}


		makeDamDurFactor = 0.02f;
		getDamDurFactor = 0.01f;

		playerControl = InstanceFinder.Find<Player_Control>();
		gameControl = InstanceFinder.Find<Game_Control>();
		infoControl = InstanceFinder.Find<item_info>();
		lootControl = InstanceFinder.Find<floorLoot>();
		tradeControl = InstanceFinder.Find<trade_control>();
		statControl = InstanceFinder.Find<playerStats>();
		stashControl = InstanceFinder.Find<GUI_stash>();
		merchantControl = InstanceFinder.Find<GUI_merchant>();
		craftingControl = InstanceFinder.Find<GUI_crafting>();
		itemControl = InstanceFinder.Find<item_control>();

		// Starts with a single empty page. Drop2Bag and the bag switch button add more pages as
		// bagNumber first reaches them.
		bag = new List<ItemClass[]>();
		bag.Add(new ItemClass[15]);
		bagNumber = 0;
		bagNumberMax = 1;

		// The drop-all texture is the default, which OnGUI keeps when no merchant, crafting or
		// stash window is open.
		texInteractAll = texDropAll;

		body = new ItemClass[12];

		InitGUI();

		// Reads the hold durations once here, so later changes to the values on Game_Control are
		// not picked up.
		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;
			
			identifySkillReady = true;
	}

	/// <summary>
	/// Records the item's set piece for every matching set. An ID already in the list is not added
	/// again, so equipping a second copy of the same piece does not raise the count.
	/// </summary>
	public void AddSetItem(ItemClass item){
		for (int i = 0; i < equipedSets.Length; i++) {
			if(item.setData == equipedSets[i].set && !equipedSets[i].setItemID.Contains(item.setItemID)){
				equipedSets[i].setItemID.Add(item.setItemID);
			}
		}
	}

	/// <summary>
	/// Removes the item's set piece ID from every matching set; nothing happens when the ID is not
	/// listed.
	/// </summary>
	public void RemoveSetItem(ItemClass item){
		for (int i = 0; i < equipedSets.Length; i++) {
			if(item.setData == equipedSets[i].set && equipedSets[i].setItemID.Contains(item.setItemID)){
				equipedSets[i].setItemID.Remove(item.setItemID);
			}
		}
	}

	/// <summary>
	/// A set needs at least two distinct equipped pieces. With count pieces it gives copies of
	/// bonusProp[0..count-1], and when count equals the set's item count it also adds the last
	/// bonusProp again. For example, 2 of 3 pieces give bonusProp[0] and [1], and 3 of 3 give [0],
	/// [1], [2] plus the last entry. So bonusProp must have at least count entries.
	/// </summary>
	public List<PropertyClassNew> GetSetProperties(){
		List<PropertyClassNew> foundProps = new List<PropertyClassNew>();

		for (int i = 0; i < equipedSets.Length; i++) {
			int count = equipedSets[i].setItemID.Count;
			if(count > 1){
				for (int ii = 0; ii < count; ii++) {
					// Builds a new PropertyClassNew from fields instead of reusing the set's
					// entry, so callers can change the result without touching the set asset.
					PropertyClassNew p = new PropertyClassNew();
					p.execMode = equipedSets[i].set.bonusProp[ii].property.execMode;
					p.modType = equipedSets[i].set.bonusProp[ii].property.modType;
					p.totalComponent = equipedSets[i].set.bonusProp[ii].property.totalComponent;
					p.value = equipedSets[i].set.bonusProp[ii].value;
					foundProps.Add(p);
				}
				if(count == equipedSets[i].set.items.Count){
					PropertyClassNew p = new PropertyClassNew();
					p.execMode = equipedSets[i].set.bonusProp[equipedSets[i].set.bonusProp.Count-1].property.execMode;
					p.modType = equipedSets[i].set.bonusProp[equipedSets[i].set.bonusProp.Count-1].property.modType;
					p.totalComponent = equipedSets[i].set.bonusProp[equipedSets[i].set.bonusProp.Count-1].property.totalComponent;
					p.value = equipedSets[i].set.bonusProp[equipedSets[i].set.bonusProp.Count-1].value;
					foundProps.Add(p);
				}
			}
		}

		return foundProps;
	}

	/// <summary>
	/// Pass a positive getDamage when the player is hit, and 0 for an attack. Items whose
	/// maxDurability is 0 never wear. Once durability drops below 1, the item's stats are removed
	/// and its slot is cleared without returning it to the bag.
	/// </summary>
	public void UpdateDurability(eAttackMode attackMode, float getDamage = 0){
		if(getDamage > 0){
			for (int i = 0; i < durabilityItems.Length; i++) {
				if(body[(int)durabilityItems[i].type] != null && body[(int)durabilityItems[i].type].maxDurability > 0){
					// Loss is getDamage * 0.01 * damageWeight; for example, a hit of 50 on a slot
					// weighted 0.5 removes 0.25 durability.
					body[(int)durabilityItems[i].type].durability -= getDamage*getDamDurFactor*durabilityItems[i].damageWeight;
					if(body[(int)durabilityItems[i].type].durability < 1){
						gameControl.SfxPlay(eUIsoundType.durabilityBroken, eUIspeakerType.ambient);
						playerControl.RemoveItem(body[(int)durabilityItems[i].type], true);
						body[(int)durabilityItems[i].type] = null;
					}
				}
			}
		}
		else{
			// An attack wears only the weapon for the attack mode, ranged or melee, by a fixed
			// 0.02 per call.
			int index = (int)eInvBodyItem.melee;
			if(attackMode == eAttackMode.ranged) index = (int)eInvBodyItem.ranged;
			if(body[index] != null && body[index].maxDurability > 0){
				body[index].durability -= makeDamDurFactor;
				if(body[index].durability < 1){
					gameControl.SfxPlay(eUIsoundType.durabilityBroken, eUIspeakerType.ambient);
					playerControl.RemoveItem(body[index], true);
					body[index] = null;
				}
			}
		}
	}

	/// <summary>
	/// Unequips every item that playerControl.checkItem rejects. The item is removed from the
	/// player before it is placed, it goes into the bag if there is room, and otherwise it drops at
	/// the player's feet.
	/// </summary>
	public void CheckEquipRequirements(){
		for (int i = 0; i < body.Length; i++) {
			if(body[i] != null){
				if(!playerControl.checkItem(body[i])){
					ItemClass item = body[i];
					body[i] = null;
					playerControl.RemoveItem(item, true);
					if(!Drop2Bag(item))
						lootControl.addToFloor(item, playerControl.transform.position, false);
					gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, item.sfxDrop);
				}
			}
		}
	}

	/// <summary>
	/// State of the item being pressed or dragged. tempMouseItem is the item, mouseFromBody and
	/// mouseFromBodyPos give its source, and initMousePos is where the press started.
	/// </summary>
	bool mouseFromBody;
	int mouseFromBodyPos;
	bool mouseDrag;
	Vector2 initMousePos;
	Vector2 mousePos;
	ItemClass tempMouseItem;

	public float identifySkillLastTime;
	public bool identifySkillReady;
	public bool identifyFromSkill;
	/// <summary>
	/// Runs only while the window is open, as a small state machine: wait for release, help
	/// overlay, then pressed/dragging versus idle. Each branch consumes the frame's input and does
	/// nothing else.
	/// </summary>
	void Update(){
		if(guiActive){
			// The inventoryGrow component adds bag pages, from one page to a maximum of three;
			// this is recomputed every frame.
			bagNumberMax = Mathf.Clamp(1+playerControl.component[(int)eCompType.inventoryGrow].value, 1, 3);

			// The identify skill becomes ready again once cooldownIdentify seconds have passed
			// since it was last used.
			if(!identifySkillReady && Time.time - identifySkillLastTime > playerControl.cooldownIdentify){
				identifySkillReady = true;
			}
			if(waitMouseUp){
				if(Input.GetMouseButtonUp(0)){
					waitMouseUp = false;
				}
			}
			else{
				if(infoActive){
					if(Input.GetMouseButtonUp(0)){
						infoActive = false;
					}
				}
				else{
					if(mouseDown || mouseDrag){
						if(mouseDown){
							if(waitForMouseDownInfo && Time.time-mouseDownStart > mouseDownInfo){
								waitForMouseDownInfo = false;
								waitForMouseDownCompare = true;

								// At a blacksmith, the info shown for the held item includes a
								// one-item repair cost of (maxDurability - whole durability) times
								// the per-point cost. For example, max 40 and durability 12.7 give
								// 28 points.
								if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.merchantType == eMerchantType.blacksmith){
									merchantControl.repair1Cost = (tempMouseItem.maxDurability - (int)tempMouseItem.durability) * merchantControl.GetRepairCostPerDurability(tempMouseItem);
								}

								if(mouseFromBody)
									infoControl.ShowItemInfo(tempMouseItem, eItemFrom.body, true);
								else
									infoControl.ShowItemInfo(tempMouseItem, eItemFrom.inventory, false);
								infoControl.toggleInfo(true);
							}

							// The second hold stage applies the active mode, in order of
							// precedence: repair, then identify, then a plain compare view.
							if(waitForMouseDownCompare && Time.time-mouseDownStart > mouseDownCompare){
								waitForMouseDownCompare = false;

								// In repair mode, the longer hold repairs the held item through
								// the merchant and clears the cost preview.
								if(repairMode && tempMouseItem.durability < tempMouseItem.maxDurability){
									merchantControl.RepairOne(tempMouseItem);
									if(gameControl.guiInfo[(int)eGuiMode.merchant].on  && merchantControl.merchantType == eMerchantType.blacksmith){
										merchantControl.repair1Cost = 0;
									}

									if(mouseFromBody)
										infoControl.ShowItemInfo(tempMouseItem, eItemFrom.body, false);
									else
										infoControl.ShowItemInfo(tempMouseItem, eItemFrom.inventory, false);
								}
								else{
									if(identifyMode && !tempMouseItem.identified){
										// A merchant identify is paid per item while gold lasts.
										// Once no unidentified items remain, both identify modes
										// are turned off.
										if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.identifyMode && gold >= merchantControl.identifyCostOne){
											tempMouseItem = itemControl.IdentifyItem(tempMouseItem);
											gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient);
											gold -= merchantControl.identifyCostOne;
											if(GetCountIdentify() == 0){
												identifyMode = false;
												if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.identifyMode){
													merchantControl.identifyMode = false;
												}
											}
										}
										else{
											// The identify skill identifies one item, then leaves
											// identify mode and starts its cooldown.
											if(identifyFromSkill){
												tempMouseItem = itemControl.IdentifyItem(tempMouseItem);
												gameControl.SfxPlay(eUIsoundType.identifyItem, eUIspeakerType.ambient);
												identifyMode = false;
												identifyFromSkill = false;
												identifySkillLastTime = Time.time;
												identifySkillReady = false;
											}
										}
										infoControl.ShowItemInfo(tempMouseItem, eItemFrom.inventory, false);
									}
									else{
										if(mouseFromBody)
											infoControl.ShowItemInfo(tempMouseItem, eItemFrom.body, true);
										else
											infoControl.ShowItemInfo(tempMouseItem, eItemFrom.inventory, true);
									}
								}
								infoControl.toggleInfo(true);
							}
							
							// Moving the mouse more than a fifth of a cell from the press point
							// starts a drag; with boxSide 135 that is 27 pixels. The item is
							// lifted out of its source at once, so every release path must place
							// it somewhere.
							if(Vector2.Distance(initMousePos, mousePosGUI()) > boxSide/5){
								if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.merchantType == eMerchantType.blacksmith){
									merchantControl.repair1Cost = 0;
								}

								infoControl.toggleInfo(false);
								gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
								// Taking an item from the body also removes its stats from the
								// player.
								if(mouseFromBody){
									body[mouseFromBodyPos] = null;
									playerControl.RemoveItem(tempMouseItem, true);
								}
								else{
									// Clears every slot on the page that holds this reference, so
									// both halves of a big item are freed.
									for (int i = 0; i < bag[bagNumber].Length; i++) {
										if(bag[bagNumber][i] == tempMouseItem){
											bag[bagNumber][i] = null;
										}
									}
								}
								mouseDrag = true;
								mouseDown = false;
							}
						}

						// Release: after a drag, the drop target decides where the item goes;
						// without a drag, a short click only shows the item info.
						if(Input.GetMouseButtonUp(0)){
							if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.merchantType == eMerchantType.blacksmith){
								merchantControl.repair1Cost = 0;
							}

							if(mouseDrag){
								// Dropped on the body area. Items from the bag must pass
								// checkItem, or TryFitItem may make them fit. Items that still
								// cannot be worn go back to the bag with a cannotEquip sound.
								if(rectWinBody.Contains(mousePosGUI())){
									if(!mouseFromBody){
										bool fit = playerControl.checkItem(tempMouseItem);
										if(!fit){
											fit = playerControl.TryFitItem(tempMouseItem);
										}
										if(fit){
											if(tempMouseItem.type == eItemType.ring){
												// Moves the point into window-local coordinates so
												// it can be tested against rectBody. The ring2 slot
												// is tested before ring1, and a drop on neither lets
												// Drop2Body pick the slot.
												Vector2 t = mousePosGUI();
												t.x -= Screen.width-5*boxSide;
												if(rectBody[(int)eInvBodyItem.ring2].Contains(t)){
													if(body[(int)eInvBodyItem.ring2] != null){
														Drop2Bag(body[(int)eInvBodyItem.ring2], initMousePos);
														playerControl.RemoveItem(body[(int)eInvBodyItem.ring2]);
													}
													body[(int)eInvBodyItem.ring2] = tempMouseItem;
													playerControl.AddItem(tempMouseItem, true);
												}
												else{
													if(rectBody[(int)eInvBodyItem.ring1].Contains(t)){
														if(body[(int)eInvBodyItem.ring1] != null){
															Drop2Bag(body[(int)eInvBodyItem.ring1], initMousePos);
															playerControl.RemoveItem(body[(int)eInvBodyItem.ring1]);
														}
														body[(int)eInvBodyItem.ring1] = tempMouseItem;
														playerControl.AddItem(tempMouseItem, true);
													}
													else{
														ItemClass tempItem = Drop2Body(tempMouseItem);
														playerControl.AddItem(tempMouseItem, true);
														if(tempItem != null){
															Drop2Bag(tempItem, initMousePos);
															playerControl.RemoveItem(tempItem);
														}
													}
												}
											}
											else{
												// Drop2Body returns the item that was displaced from
												// the slot. If that item cannot go into the bag, the
												// swap is undone: the dragged item goes back to the
												// bag and the old item back into its slot.
												ItemClass tempItem = Drop2Body(tempMouseItem);
												if(tempItem != null){
													if(!Drop2Bag(tempItem, initMousePos)){
														Drop2Bag(tempMouseItem, initMousePos);
														Drop2Body(tempItem);
														gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
													}
													else{
														playerControl.RemoveItem(tempItem);
														playerControl.AddItem(tempMouseItem, true);
													}
												}
												else{
													playerControl.AddItem(tempMouseItem, true);
												}
											}
										}
										else{
											Drop2Bag(tempMouseItem, initMousePos);
											gameControl.SfxPlay(eUIsoundType.cannotEquip, eUIspeakerType.ambient);
										}
									}
									else{
										// A ring dragged from one ring slot to the body area swaps
										// the two ring slots. Other body items return to their own
										// slot through Drop2Body.
										if(tempMouseItem.type == eItemType.ring){
											if(mouseFromBodyPos == (int)eInvBodyItem.ring1){
												body[(int)eInvBodyItem.ring1] = body[(int)eInvBodyItem.ring2];
												body[(int)eInvBodyItem.ring2] = tempMouseItem;
												playerControl.AddItem(tempMouseItem, true);
											}
											else{
												body[(int)eInvBodyItem.ring2] = body[(int)eInvBodyItem.ring1];
												body[(int)eInvBodyItem.ring1] = tempMouseItem;
												playerControl.AddItem(tempMouseItem, true);
											}
										}
										else{
											Drop2Body(tempMouseItem);
											playerControl.AddItem(tempMouseItem, true);
										}
									}
								} else {
									if(rectWinBag.Contains(mousePosGUI())){
										if(mouseFromBody){
											// An item from the body that finds no room in the bag
											// is re-equipped, with a cannotCarry sound.
											if(!Drop2Bag(tempMouseItem, mousePosGUI())){
												Drop2Body(tempMouseItem);
												playerControl.AddItem(tempMouseItem, true);
												gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
											}
										}
										else{
											Drop2Bag(tempMouseItem, mousePosGUI());
										}
									}
									else{
										// Drops on the stash or crafting windows are handed to
										// that window; if it refuses, ReturnDraggedItem puts the
										// item back where it came from.
										if(gameControl.guiInfo[(int)eGuiMode.stash].on && stashControl.rectWindow.Contains(mousePosGUI())){
											if(!stashControl.Drop2Bag(tempMouseItem, mousePosGUI())){
												ReturnDraggedItem();
											}
										} else {
											if(gameControl.guiInfo[(int)eGuiMode.merchant].on && merchantControl.rectWinBag.Contains(mousePosGUI())){
												// Selling sets the item's merchant buy and gambler
												// prices to its sell price and marks it resold. The
												// player receives GetSellValue, which is the
												// unidentified price when the item is unidentified.
												tempMouseItem.priceBuy = tempMouseItem.priceSell;
												tempMouseItem.priceGambler = tempMouseItem.priceSell;
												tempMouseItem.resold = true;
												merchantControl.Drop2Bag(tempMouseItem);
												gold += GetSellValue(tempMouseItem);
												gameControl.SfxPlay(eUIsoundType.tradeSell, eUIspeakerType.ambient);
											}
											else{
												if(gameControl.guiInfo[(int)eGuiMode.crafting].on && craftingControl.rectWinBag.Contains(mousePosGUI())){
													if(!craftingControl.drop2Bag(tempMouseItem, mousePosGUI())){
														ReturnDraggedItem();
													}
												}
												else{
													if(gameControl.guiInfo[(int)eGuiMode.crafting].on && craftingControl.rectWindow.Contains(mousePosGUI())){
														if(!craftingControl.drop2Bag(tempMouseItem, Vector2.zero)){
															ReturnDraggedItem();
														}
													}
													else{
														// Released outside every window, the item is dropped
														// at the player's position. The early return skips
														// the shared drop sound and reset below, so this
														// path resets the state itself.
														lootControl.addToFloor(tempMouseItem, playerControl.transform.position, false);
														tempMouseItem = null; 
														mouseDrag = false;
														mouseDown = false;
														infoControl.toggleInfo(false);
														return;
													}
												}
											}
										}
									}
								}
								gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, tempMouseItem.sfxDrop);
								tempMouseItem = null;
							} else {
								// A click with no drag shows the item info. Body items get the
								// true flag passed to ShowItemInfo and bag items get false.
								if(tempMouseItem != null){
									if(gameControl.guiInfo[(int)eGuiMode.merchant].on  && merchantControl.merchantType == eMerchantType.blacksmith){
										merchantControl.repair1Cost = (tempMouseItem.maxDurability - (int)tempMouseItem.durability) * merchantControl.GetRepairCostPerDurability(tempMouseItem);
									}
									if(mouseFromBody)
										infoControl.ShowItemInfo(tempMouseItem, eItemFrom.body, true);
									else
										infoControl.ShowItemInfo(tempMouseItem, eItemFrom.inventory, false);
									infoControl.toggleInfo(true);
								}
							}
							mouseDrag = false;
							mouseDown = false;
						}
					} else {
						if(Input.GetMouseButtonDown(0)){
							// The top-right cell of the screen is the hint button, drawn by OnGUI
							// as texBtInfo at window-local (4*boxSide, 0); pressing it opens the
							// help overlay.
							if(new Rect(Screen.width - boxSide, 0, boxSide, boxSide).Contains(mousePosGUI())){
								infoActive = true;
								infoControl.toggleInfo(false);
								tempMouseItem = null;
							}
							else{
								mouseDownStart = Time.time;
								waitForMouseDownInfo = true;
								mousePos = mousePosGUI();
								tempMouseItem = null;
								if(rectWinBody.Contains(mousePos)){
									// Converts the press into window-local coordinates to hit-test
									// the body slot rectangles; the first occupied slot that
									// contains the point wins.
									Vector2 tempPos = new Vector2(mousePos.x - (Screen.width - boxSide*5), mousePos.y);
									for (int i = 0; i < body.Length; i++) {
										if(rectBody[i].Contains(tempPos) && body[i] != null){
											tempMouseItem = body[i];
											mouseFromBodyPos = i;
											break;
										}
									}
										// A press on an empty body cell, or on an item with an
										// empty nameID, cancels repair and merchant identify.
										// Skill identify mode is kept only when the press is on
										// the identify button, which lies in the body area.
										if(tempMouseItem == null || string.IsNullOrEmpty(tempMouseItem.nameID)){
											if(!rectIdentify.Contains(new Vector2(mousePos.x - (Screen.width - boxSide*5), mousePos.y))){
												identifyFromSkill = identifyMode = false;
											}
											merchantControl.identifyMode =  repairMode = merchantControl.repairMode = false;
											tempMouseItem = null;
											infoControl.toggleInfo(false);
											return;
										}else{
											if(identifyFromSkill){
												identifyFromSkill = false;
												identifyMode = false;
											}
										}

									initMousePos = mousePos;
									mouseFromBody = true;
									mouseDown = true;
								} else {
									if(rectWinBag.Contains(mousePos)){
										// Turns the press into a bag slot index, where row 0
										// starts 5 cells down. Because a big item's reference
										// fills both of its cells, pressing either half picks it
										// up.
										Vector2 tempPos = new Vector2(mousePos.x - (Screen.width - boxSide*5), mousePos.y-boxSide*5);
										int posX = Mathf.FloorToInt(tempPos.x / boxSide);
										int posY = Mathf.FloorToInt(tempPos.y / boxSide);
										int pos = posX+posY*5;
										if(bag[bagNumber][pos] != null){
											// Picking an identified item ends the skill identify
											// mode; an unidentified item keeps it, so the hold
											// stage can identify it.
											if(identifyFromSkill && bag[bagNumber][pos].identified){
												identifyFromSkill = false;
												identifyMode = false;
											}
											tempMouseItem = bag[bagNumber][pos];
											initMousePos = mousePos;
											mouseFromBody = false;
											mouseDown = true;
										}
										else{
											// A press on an empty bag cell cancels every repair
											// and identify mode.
											identifyFromSkill = identifyMode = false;
											merchantControl.identifyMode =  repairMode = merchantControl.repairMode = false;
											tempMouseItem = null;
											infoControl.toggleInfo(false);
											return;
										}
									}
									else{
										// Presses inside other open windows belong to those
										// windows: here they only drop the selection and end skill
										// identify mode.
										if(tradeControl.guiActive && tradeControl.rectWindow.Contains(mousePos)){
											if(identifyFromSkill){
												identifyFromSkill = false;
												identifyMode = false;
											}
											tempMouseItem = null;
										}else{
											if(stashControl.guiActive && stashControl.rectWindow.Contains(mousePos)){
												if(identifyFromSkill){
													identifyFromSkill = false;
													identifyMode = false;
												}
												tempMouseItem = null;
											}else{
												if(craftingControl.guiActive && craftingControl.rectWindow.Contains(mousePos)){
													if(identifyFromSkill){
														identifyFromSkill = false;
														identifyMode = false;
													}
													tempMouseItem = null;
												}else{
													if(merchantControl.guiActive && merchantControl.rectWindow.Contains(mousePos)){
														if(identifyFromSkill){
															identifyFromSkill = false;
															identifyMode = false;
														}
														tempMouseItem = null;
													}else{
														if(statControl.guiActive && statControl.rectWindow.Contains(mousePos)){
															if(identifyFromSkill){
																identifyFromSkill = false;
																identifyMode = false;
															}
															infoControl.toggleInfo(false);
															tempMouseItem = null;
														}else{
															// A press outside every window cancels all modes,
															// closes the inventory and the related windows, and
															// saves the game when the current level is the hub.
															identifyFromSkill = identifyMode = false;
															repairMode = merchantControl.repairMode = merchantControl.identifyMode = false;
															tempMouseItem = null;
															statControl.lowLevelCap = false;
															gameControl.setGUI(eGuiMode.inventory, false);
															gameControl.setGUI(eGuiMode.trade, false);
															gameControl.setGUI(eGuiMode.stats, false);
															gameControl.setGUI(eGuiMode.stash, false);
															gameControl.setGUI(eGuiMode.merchant, false);
															infoControl.toggleInfo(false);

															if(gameControl.dungeon.type == eLevelType.hub){
																gameControl.SaveGame();
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Unity reports the mouse with y pointing up, while IMGUI rectangles use y pointing down, so y
	/// is flipped to match the GUI rectangles.
	/// </summary>
	Vector2 mousePosGUI() {
		return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}
	
	/// <summary>
	/// Places an item in its slot and returns the item it replaced, or null. A ring goes to ring1
	/// if that is empty, then to ring2, and when both are taken it replaces ring1. Types missing
	/// from the switch leave part at 0. It does not change player stats; callers call AddItem and
	/// RemoveItem themselves.
	/// </summary>
	public ItemClass Drop2Body(ItemClass newItem){
		ItemClass dropped = null;
		if(newItem.type == eItemType.ring){
			if(body[(int)eInvBodyItem.ring1] != null){
				if(body[(int)eInvBodyItem.ring2] != null){
					dropped = body[(int)eInvBodyItem.ring1];
					body[(int)eInvBodyItem.ring1] = newItem;
				}
				else{
					body[(int)eInvBodyItem.ring2] = newItem;
				}
			}
			else{
				body[(int)eInvBodyItem.ring1] = newItem;
			}
		}
		else{
			int part = 0;
			switch(newItem.type){
			case eItemType.amulet: 		part = (int)eInvBodyItem.amulet; break;
			case eItemType.helm: 		part = (int)eInvBodyItem.helm;	break;
			case eItemType.ranged: 		part = (int)eInvBodyItem.ranged;	break;
			case eItemType.melee: 		part = (int)eInvBodyItem.melee;	break;
			case eItemType.armor: 		part = (int)eInvBodyItem.armor;	break;
			case eItemType.shield: 		part = (int)eInvBodyItem.shield;	break;
			case eItemType.relic: 		part = (int)eInvBodyItem.relic;	break;
			case eItemType.potion: 		part = (int)eInvBodyItem.potion;	break;
			case eItemType.gloves: 		part = (int)eInvBodyItem.gloves;	break;
			case eItemType.boots: 		part = (int)eInvBodyItem.boots;	break;
			}
			if(body[part] != null){
				dropped = body[part];
				body[part] = newItem;
			}
			else{
				body[part] = newItem;
			}
		}
		return dropped;
	}
	
	/// <summary>
	/// Gives the top-left screen point of a bag slot. For example, with boxSide 100 and a 1920
	/// pixel wide screen, slot 7 (column 2, row 1) is at (1620, 600).
	/// </summary>
	Vector2 Bag2Pos(int bagPos){
		return new Vector2(Screen.width - (5-bagPos%5)*boxSide, 5*boxSide + (bagPos/5)*boxSide );
	}

	/// <summary>
	/// Empties one bag page. Clearing slot i+5 for a big item keeps its lower half from being
	/// handled a second time. The items reach the floor only while the player is alive and the
	/// dungeon is ready to play; otherwise they are just removed.
	/// </summary>
	public void DropBagToFloor(int bagIndex){
		if(bag != null && bag.Count > bagIndex){
			for (int i = 0; i < bag[bagIndex].Length; i++) {
				if(bag[bagIndex][i] != null){
					ItemClass item = bag[bagIndex][i];
					if(item.invBig){
						bag[bagIndex][i+5] = null;
					}
					bag[bagIndex][i] = null;
					
					if(playerControl.AI.dead || !gameControl.LevelLoadingEvent.dungeonIsReadyToPlay){
						continue;
					}
					lootControl.addToFloor( item, playerControl.transform.position, true );
				}
			}
		}
	}
	
	/// <summary>
	/// A positive pos is a screen point where the item should land, and the default (0,0) means
	/// "anywhere". A big item at the clicked slot takes the cell below when it fits there,
	/// otherwise the cell above. If the targeted placement fails, the slot search below runs.
	/// Returns false only when no page has room.
	/// </summary>
	public bool Drop2Bag(ItemClass newItem, Vector2 pos = new Vector2()){
		if(newItem == null){
			return false;
		}

		if(pos.x > 0 && pos.y > 0){
			// Screen point to slot: with boxSide 100 and width 1920, (1650, 620) becomes local
			// (230, 120), which is column 2 and row 1, so slot 7.
			pos.x = pos.x - (Screen.width - 5*boxSide);
			pos.y = pos.y - 5*boxSide;
			int gotPos = Mathf.FloorToInt(pos.x / boxSide) + Mathf.FloorToInt(pos.y / boxSide)*5;
			
			if(bag[bagNumber][gotPos] == null){
				if(newItem.invBig){
					if(gotPos < 10 && bag[bagNumber][gotPos+5] == null){
						bag[bagNumber][gotPos] = newItem; 
						bag[bagNumber][gotPos+5] = newItem;
						return true;
					} else {
						if(gotPos > 4 && bag[bagNumber][gotPos-5] == null){
							bag[bagNumber][gotPos] = newItem;
							bag[bagNumber][gotPos-5] = newItem;
							return true;
						}
					}
				} else {
					bag[bagNumber][gotPos] = newItem;
					return true;
				}
			}
		}
		
		// Searches the current page row by row, then moves to the next page, wrapping at
		// bagNumberMax and adding a page the first time it is reached. The page where the item
		// lands stays the page shown; after a failed full pass, bagNumber is back where it
		// started.
		for (int ii = 0; ii < bagNumberMax; ii++) {
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 5; j++) {
					if(bag[bagNumber][i*5+j] == null){
						if(newItem.invBig){
							// A big item needs the cell directly below to be free as well, so it
							// can only start in rows 0 and 1.
							if(i < 2 && bag[bagNumber][(i+1)*5+j] == null){
								bag[bagNumber][i*5+j] = newItem; 
								bag[bagNumber][(i+1)*5+j] = newItem;
								return true;
							}
						}
						else{
							bag[bagNumber][i*5+j] = newItem;
							return true;
						}
					}
				}
			}
			
			bagNumber++;
			if(bagNumber == bagNumberMax){
				bagNumber = 0;
			}
			
			if(bag.Count < bagNumber+1){
				bag.Add(new ItemClass[15]);
			}
		}

		return false;
	}

	/// <summary>
	/// Counts unidentified items across all pages. A big item is counted only at its upper slot,
	/// where bag[i+5] holds the same reference, so it is counted once.
	/// </summary>
	public int GetCountIdentify(){
		int count = 0;

		for (int ii = 0; ii < bag.Count; ii++) {
			for (int i = 0; i < bag[ii].Length; i++) {
				if(bag[ii][i] != null){
					if(bag[ii][i].invBig){
						if(i<10 && bag[ii][i+5] == bag[ii][i] && !bag[ii][i].identified){
							count++;
						}
					}
					else{
						if(!bag[ii][i].identified){
							count++;
						}
					}
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Outside the inventory screen (GUI mode none and the dungeon ready), only the durability
	/// warnings are drawn, and only during Repaint events. Otherwise, when the window is open, the
	/// full window is drawn on every event, so the IMGUI buttons receive their clicks.
	/// </summary>
	void OnGUI(){

		if(gameControl.LevelLoadingEvent.dungeonIsReadyToPlay 
		   && gameControl.guiInfo[(int)eGuiMode.none].on
		   && Event.current.type.Equals(EventType.Repaint)){
			GUI.skin = guiSkinIblis;
			GUI.depth = 5;

			drawDurabilityWarning = false;
			for (int i = 0; i < durabilityItems.Length; i++) {
				if(body[(int)durabilityItems[i].type] != null && body[(int)durabilityItems[i].type].maxDurability > 0){
					// Items at durability 3 or below are shown. From 1.5 to 3 they are tinted as
					// damaged. Below 1.5 they pulse, with alpha (sin+2)/3 moving between 1/3 and
					// 1, and the "Repair Item" label is also shown.
					if(body[(int)durabilityItems[i].type].durability <= 3){
						if(body[(int)durabilityItems[i].type].durability >= 1.5f){
							GUI.color = colorDurabilityDamaged;
						}
						else{
							GUI.color = colorDurabilityHardDamaged*new Color(1,1,1,(Mathf.Sin(Time.time*5)+2f)/3f);
							drawDurabilityWarning = true;
						}
						GUI.DrawTexture(rectDurabilityItem[i], durabilityItems[i].texture);
					}
				}
			}
			if(drawDurabilityWarning){
				GUI.skin.customStyles[7].fontSize = (int)(boxSide*0.26f);
				GUI.color = colorDurabilityHardDamaged*new Color(1,1,1,(Mathf.Sin(Time.time*5)+2f)/3f);
				GUI.Label(rectDurabilityWarning, "Repair Item", "bold_center");
			}
		}
			else{
				if(guiActive){
						// Rebuilding the layout on every draw keeps the rectangles in step with
						// the current screen size.
						InitGUI();

						GUI.skin = guiSkinIblis;
						GUI.depth = 5;

						GUI.BeginGroup(rectWindow);

						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0, 0, 5*boxSide, Screen.height), texWindow, ScaleMode.StretchToFill, true);

						// The bag switch button appears only with more than one page. It cycles
						// bagNumber, wraps at bagNumberMax and adds a page the first time that
						// page is reached.
						if(bagNumberMax > 1){
							if(GUI.Button(rectBagSwitch, texBagNumber[bagNumber], "button")){
								gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
								bagNumber++;
								if(bagNumber == bagNumberMax){
									bagNumber = 0;
								}
								
								if(bag.Count < bagNumber+1){
									bag.Add(new ItemClass[15]);
								}
							}
						}

						// While the skill is ready, the identify button pulses between 0.75 and
						// 1.0 brightness when unidentified items exist, and it toggles skill
						// identify mode. During cooldown, a stage texture is drawn instead.
						if(identifySkillReady){
							if(GetCountIdentify() > 0){
								float mod = Mathf.Sin(Time.time*6)/8+0.875f;
								GUI.color = new Color(mod, mod, mod, 1);
								if(identifyFromSkill){
									if(GUI.Button(rectIdentify, texIdentifyOn, "button")){
										
										identifyFromSkill = false;
										identifyMode = false;
									}
								}
								else{
									if(GUI.Button(rectIdentify, texIdentifyOff, "button")){
										identifyFromSkill = true;
										identifyMode = true;
									}
								}
							}
							else{
								GUI.Button(rectIdentify, texIdentifyInactive, "button");
							}
						}else{
							// Cooldown progress is mapped onto 20 stage textures: elapsed /
							// cooldown * 20, capped at 19. For example, 4 s into a 10 s cooldown
							// shows stage 8. texIdentifyStage needs at least 20 entries.
							float mod =(Time.time - identifySkillLastTime);
							mod /= playerControl.cooldownIdentify;
							mod *= 20;
							if(mod > 19) mod = 19;
							GUI.color = Color.white;
							GUI.DrawTexture(rectIdentify, texIdentifyStage[(int)mod]);
						}

							GUI.color = Color.white;
						
						// With a merchant open, the bulk button sells every item on every page,
						// credits gold per item, and clears both halves of big items.
						if(gameControl.guiInfo[(int)eGuiMode.merchant].on){
							  texInteractAll = texSellAll;
							if(GUI.Button(rectInteractAll, texInteractAll, "button")){
								for (int ii = 0; ii < bag.Count; ii++) {
									for (int i = 0; i < bag[ii].Length; i++) {
										if(bag[ii][i] != null){
											merchantControl.Drop2Bag(bag[ii][i]);

											gold += GetSellValue(bag[ii][i]);
											
											bag[ii][i].priceBuy = bag[ii][i].priceSell;
											bag[ii][i].priceGambler = bag[ii][i].priceSell;
											bag[ii][i].resold = true;
											gameControl.SfxPlay(eUIsoundType.tradeSell, eUIspeakerType.ambient);
											
											if(bag[ii][i].invBig){
												bag[ii][i+5] = null;
											}
											bag[ii][i] = null;
										}
									}
								}
							}
						}
						
						// With no merchant, crafting or stash window open, the bulk button drops
						// every item on all pages at the player's position.
						if(!gameControl.guiInfo[(int)eGuiMode.merchant].on
						   && !gameControl.guiInfo[(int)eGuiMode.crafting].on 
						   && !gameControl.guiInfo[(int)eGuiMode.stash].on){
							  texInteractAll = texDropAll;
							if(GUI.Button(rectInteractAll, texInteractAll, "button")){
								for (int ii = 0; ii < bag.Count; ii++) {
									for (int i = 0; i < bag[ii].Length; i++) {
										if(bag[ii][i] != null){
											lootControl.addToFloor(bag[ii][i], playerControl.transform.position, false);
											if(bag[ii][i].invBig){
												bag[ii][i+5] = null;
											}
											bag[ii][i] = null;
										}
									}
								} 
							}
						}
						
						// With the stash open, the bulk button moves items into it; items the
						// stash refuses stay in the bag.
						if(gameControl.guiInfo[(int)eGuiMode.stash].on){
							  texInteractAll = texShiftAll;
							if(GUI.Button(rectInteractAll, texInteractAll, "button")){
								for (int ii = 0; ii < bag.Count; ii++) {
									for (int i = 0; i < bag[ii].Length; i++) {
										if(bag[ii][i] != null && stashControl.Drop2Bag(bag[ii][i])){
											if(bag[ii][i].invBig){
												bag[ii][i+5] = null;
											}
											bag[ii][i] = null;
										}
									}
								} 
							}
						}
						
						// With crafting open, the bulk button hands items to the crafting window;
						// items it refuses stay in the bag.
						texInteractAll = texCraftAll;
						if(gameControl.guiInfo[(int)eGuiMode.crafting].on){
							if(GUI.Button(rectInteractAll, texInteractAll, "button")){
								for (int ii = 0; ii < bag.Count; ii++) {
									for (int i = 0; i < bag[ii].Length; i++) {
										if(bag[ii][i] != null && craftingControl.drop2Bag(bag[ii][i])){
											if(bag[ii][i].invBig){
												bag[ii][i+5] = null;
											}
											bag[ii][i] = null;
										} 
									}
								} 
							}
						}
						
						// Draws only the current page. A big item is drawn once, from its upper
						// slot, two cells tall, with the unknown marker centered vertically. The
						// held item gets the selected frame.
						for (int i = 0; i < 15; i++) {
							if(bag[bagNumber][i] != null){
								if(bag[bagNumber][i].invBig){
									if(i < 10 && bag[bagNumber][i+5] == bag[bagNumber][i]){
										if(bag[bagNumber][i] == tempMouseItem){
											GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide*2), 
											                tradeControl.texSlotTypeBigSelected[(int)bag[bagNumber][i].quality]);
										}
										else{
											GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide*2), 
											                tradeControl.texSlotTypeBig[(int)bag[bagNumber][i].quality]);
										}
										GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide*2), bag[bagNumber][i].icon);
										if(!bag[bagNumber][i].identified){
											GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y+boxSide/2, boxSide, boxSide), 
											                tradeControl.texUnknown);
										}
									}
								}
								else{
									if(bag[bagNumber][i] == tempMouseItem){
										GUI.DrawTexture(rectBag[i], 
										                tradeControl.texSlotTypeSelected[(int)bag[bagNumber][i].quality]);
									}
									else{
										GUI.DrawTexture(rectBag[i], 
										                tradeControl.texSlotType[(int)bag[bagNumber][i].quality]);
									}

										GUI.DrawTexture(rectBag[i], bag[bagNumber][i].icon);
									if(!bag[bagNumber][i].identified){
										GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide), 
										                tradeControl.texUnknown);
									}
								}
							}
						}

						for (int i = 0; i < body.Length; i++) {
							if(body[i] != null){
								// Slots whose index lies strictly between potion and gloves use
								// the two-cell frame. An item in one of them that is not big is
								// drawn one cell tall, half a cell down, so it sits centered.
								if(i > (int)eInvBodyItem.potion && i < (int)eInvBodyItem.gloves){
									if(body[i] == tempMouseItem){
										GUI.DrawTexture(rectBody[i], 
										                tradeControl.texSlotTypeBigSelected[(int)body[i].quality]);
									}
									else{
										GUI.DrawTexture(rectBody[i], 
										                tradeControl.texSlotTypeBig[(int)body[i].quality]);
									}

								}
								else{
									if(body[i] == tempMouseItem){
										GUI.DrawTexture(rectBody[i], 
										                tradeControl.texSlotTypeSelected[(int)body[i].quality]);
									}
									else{
										GUI.DrawTexture(rectBody[i], 
										                tradeControl.texSlotType[(int)body[i].quality]);
									}
								}

								if(!body[i].invBig && i > (int)eInvBodyItem.potion && i < (int)eInvBodyItem.gloves){
									GUI.DrawTexture(new Rect(rectBody[i].x, rectBody[i].y+boxSide/2f, boxSide, boxSide), body[i].icon);
								}
								else{
									GUI.DrawTexture(rectBody[i], body[i].icon);
								}
							}
						} 
						
						// Shares custom style 7 with the durability label and scales its font with
						// the cell size, so the gold text keeps its proportions at any resolution.
						GUI.skin.customStyles[7].fontSize = (int)(boxSide * 0.26f);
						
						GUI.color = new Color(0.8f, 0.8f, 0.8f);
						GUI.Label(rectBody[(int)eInvBodyItem.gold], string.Format("{0:n0}", gold)  , "bold_center");
						
						if(!gameControl.gameSettings.showHints){
							GUI.color = Color.white;
							GUI.DrawTexture(new Rect(4*boxSide, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
						}else{
							float mod =(Mathf.Sin(Time.time*5)+2f)/3f;
							GUI.color = new Color(mod, mod, mod, 1);
							GUI.DrawTexture(new Rect(4*boxSide, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
						}
						GUI.color = Color.white;

						GUI.EndGroup();

						if(infoActive){
							GUI.DrawTexture(new Rect(Screen.width - 8*boxSide, 0, 
							                         8*boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);
						}

						// The dragged icon follows the cursor and grows with distance from the
						// press point, up to 1.5× at half a cell. For example, 30 px with boxSide
						// 100 gives 1.3×.
						if(mouseDrag){
							GUI.depth = 4;
							float mod = Vector2.Distance(mousePosGUI(), initMousePos);
							mod = Mathf.Clamp(mod, 0, boxSide/2);
							float scale = 1 + mod/boxSide;
							GUI.color = Color.white;
							if(tempMouseItem.invBig){
								GUI.DrawTexture(new Rect( mousePosGUI().x - boxSide/2, mousePosGUI().y - boxSide, boxSide*scale, boxSide*2*scale),
								                tempMouseItem.icon);
							}
							else{
								GUI.DrawTexture(new Rect( mousePosGUI().x - boxSide/2, mousePosGUI().y - boxSide/2, boxSide*scale, boxSide*scale),
								                tempMouseItem.icon);
							}
						}
					}
				}
	}

	/// <summary>
	/// Puts a dragged item back where it came from after a window refused it. A body item goes back
	/// to its slot with its stats re-applied, and a bag item goes to the first free place.
	/// </summary>
	private void ReturnDraggedItem(){
		if(mouseFromBody){
			Drop2Body(tempMouseItem);
			playerControl.AddItem(tempMouseItem, true);
		}
		else{
			Drop2Bag(tempMouseItem);
		}
		gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
	}

	/// <summary>
	/// Unidentified items sell for their unidentified price, identified ones for priceSell.
	/// </summary>
	int GetSellValue(ItemClass newItem){
		int value = newItem.priceUnidentified;
		if(newItem.identified) value = newItem.priceSell;
		return value;
	}
	
	/// <summary>
	/// Screen.height/8 uses integer division, so a 1080 pixel screen gives cells of 135. The window
	/// is the right-most 5 cells: the body in rows 0 to 4 and the bag in rows 5 to 7.
	/// </summary>
	void InitGUI(){
		boxSide = Screen.height/8;

		rectDurabilityWarning = new Rect(Screen.width - posDurabilityWarning.x*boxSide, posDurabilityWarning.y*boxSide, 2*boxSide, 0.5f*boxSide);
		// Only entries 0 to 6 get rectangles, so durabilityItems must have at least seven entries.
		rectDurabilityItem = new Rect[durabilityItems.Length];
		rectDurabilityItem[0] = new Rect(Screen.width - durabilityItems[0].pos.x*boxSide, durabilityItems[0].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[1] = new Rect(Screen.width - durabilityItems[1].pos.x*boxSide, durabilityItems[1].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[2] = new Rect(Screen.width - durabilityItems[2].pos.x*boxSide, durabilityItems[2].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[3] = new Rect(Screen.width - durabilityItems[3].pos.x*boxSide, durabilityItems[3].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[4] = new Rect(Screen.width - durabilityItems[4].pos.x*boxSide, durabilityItems[4].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[5] = new Rect(Screen.width - durabilityItems[5].pos.x*boxSide, durabilityItems[5].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);
		rectDurabilityItem[6] = new Rect(Screen.width - durabilityItems[6].pos.x*boxSide, durabilityItems[6].pos.y*boxSide, durabilityItemSize*boxSide, durabilityItemSize*boxSide);

		rectWindow = new Rect(Screen.width - 5*boxSide, 0, 5*boxSide, Screen.height);
		rectWinBody = new Rect(Screen.width - 5*boxSide, 0, 5*boxSide, 5*boxSide);
		rectWinBag = new Rect(Screen.width - 5*boxSide, 5*boxSide, 5*boxSide, 3*boxSide);

		rectBagSwitch = new Rect(posBagSwitch.x * boxSide, posBagSwitch.y * boxSide, posBagSwitch.width * boxSide, posBagSwitch.height * boxSide);
		rectIdentify = new Rect(posIdentify.x * boxSide, posIdentify.y * boxSide, posIdentify.width * boxSide, posIdentify.height * boxSide);
		rectInteractAll = new Rect(posInteractAll.x * boxSide, posInteractAll.y * boxSide, posInteractAll.width * boxSide, posInteractAll.height * boxSide);


		rectBag = new Rect[15];
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 5; j++) {
				rectBag[i*5+j] = new Rect(j*boxSide, (i+5)*boxSide, boxSide, boxSide);
			}
		}
		// Sized by the number of eInvBodyItem names, so every slot, including the gold label, has
		// a rectangle.
		rectBody = new Rect[System.Enum.GetNames(typeof(eInvBodyItem)).Length];
		rectBody[(int)eInvBodyItem.relic] = new Rect( 	posRelic.x * boxSide, posRelic.y * boxSide, posRelic.width * boxSide, posRelic.height * boxSide);
		rectBody[(int)eInvBodyItem.amulet] = new Rect( 	posAmulet.x * boxSide, posAmulet.y * boxSide, posAmulet.width * boxSide, posAmulet.height * boxSide);
		rectBody[(int)eInvBodyItem.helm] = new Rect( 	posHelm.x * boxSide, posHelm.y * boxSide, posHelm.width * boxSide, posHelm.height * boxSide);
		rectBody[(int)eInvBodyItem.potion] = new Rect( 	posPotion.x * boxSide, posPotion.y * boxSide, posPotion.width * boxSide, posPotion.height * boxSide);
		rectBody[(int)eInvBodyItem.ranged] = new Rect( 	posRanged.x * boxSide, posRanged.y * boxSide, posRanged.width * boxSide, posRanged.height * boxSide);
		rectBody[(int)eInvBodyItem.melee] = new Rect( 	posMelee.x * boxSide, posMelee.y * boxSide, posMelee.width * boxSide, posMelee.height * boxSide);
		rectBody[(int)eInvBodyItem.armor] = new Rect( 	posArmor.x * boxSide, posArmor.y * boxSide, posArmor.width * boxSide, posArmor.height * boxSide);
		rectBody[(int)eInvBodyItem.shield] = new Rect( 	posShield.x * boxSide, posShield.y * boxSide, posShield.width * boxSide, posShield.height * boxSide);
		rectBody[(int)eInvBodyItem.gloves] = new Rect( 	posGloves.x * boxSide, posGloves.y * boxSide, posGloves.width * boxSide, posGloves.height * boxSide);
		rectBody[(int)eInvBodyItem.ring1] = new Rect( posRingLeft.x * boxSide, posRingLeft.y * boxSide, posRingLeft.width * boxSide, posRingLeft.height * boxSide);
		rectBody[(int)eInvBodyItem.boots] = new Rect( 	posBoots.x * boxSide, posBoots.y * boxSide, posBoots.width * boxSide, posBoots.height * boxSide);
		rectBody[(int)eInvBodyItem.ring2] = new Rect(posRingRight.x * boxSide, posRingRight.y * boxSide, posRingRight.width * boxSide, posRingRight.height * boxSide);
		rectBody[(int)eInvBodyItem.gold] = new Rect( 	posGold.x * boxSide, posGold.y * boxSide, boxSide*posGold.width, boxSide*posGold.height);
	}
}
