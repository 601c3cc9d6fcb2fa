using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Shows floor loot in paged 5 x 6 bag slots beside the inventory and moves picked items into the
/// inventory, the player or gold.
/// </summary>
public class trade_control : MonoBehaviour {

	public Texture2D texWindow;
    public Texture2D texSlots; //backgound texture for bag slot
    public Texture2D texPrevious;
    public Texture2D texNext;
    public Texture2D texUnseen;
	public Texture2D texUnknown;
    public Texture2D[] texSlotType; //different colored slots
    public Texture2D[] texSlotTypeBig; //different colored slots
    public Texture2D[] texSlotTypeSelected; //different colored slots
    public Texture2D[] texSlotTypeBigSelected; //different colored slots
    public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texBtLootAll;
    public Texture2D texInfo; //for item infos
	public Texture2D texHintSwipe;
    public Color colorHeader; //header background color
    private bool infoActive;
    
    public bool guiActive; //on if its activated either in fullscreen or windowed mode (guiActive)

	public bool mouseDrag; //dragging an item from the bag
    private Vector2 initMousePos; //used to store original mouse pos of the dragged item
    private ItemClass mouseItem; //used to store reference of dragged item
    private bool mouseDownBag; //marks if mouse button went down inside the bag
	public bool waitMouseUp;
	
    //gui window
    private float boxSide; //size of the squares in the GUI

    public Rect rectWindow; //entire gui window
    private Rect rectWinBag; //bag window
	private Rect rectPrev;
	private Rect rectNext; //for changing pages
	private Rect rectFunctionCenter; //loot all button
	private Rect[] rectBag; //bag slot rectangles, 30 of them
	private Rect rectHintSwipe;
	public Rect posHintSwipe; //in GUI coord and * boxSide to get the pixel coord

	private float mouseDownStart;
	private bool waitForMouseDownInfo;
	private float mouseDownInfo;
	private bool waitForMouseDownCompare;
	private float mouseDownCompare;
	private float hintSwipeTimeStart;

    //bag
    private structBag loot; //all player carried loot
    private List<ItemClass> lootItems; //all items without structBag layout = gold + items

	private floorLoot lootControl;
	private item_info infoControl;
	private GUI_Inventory inventoryControl;
	private Game_Control gameControl;
	public Player_Control playerControl;
    public GUISkin guiSkinIblis; //skin used for gui

    /// <summary>
    /// Each page is a 30-slot array; an empty bag has no pages at all.
    /// </summary>
    private struct structBag
    {
        public int page;
        public List<ItemClass[]> bag; //bag[pages][30]   30slot storage per page
    }

	/// <summary>
	/// The press durations are read once here, so later changes in gameControl are not seen.
	/// </summary>
	public void Initialize () {

		//Initialize all required component classes
		playerControl				= InstanceFinder.Find<Player_Control> ();
		lootControl					= InstanceFinder.Find<floorLoot> ();
		infoControl					= InstanceFinder.Find<item_info> ();
		inventoryControl			= InstanceFinder.Find<GUI_Inventory> ();
		gameControl					= InstanceFinder.Find<Game_Control> ();
        
        loot.bag = new List<ItemClass[]>();
		lootItems = new List<ItemClass>();
		rectBag = new Rect [30];

		InitGUI();
		mouseDownInfo = gameControl.mouseDownDurationForInfo;
		mouseDownCompare = gameControl.mouseDownDurationForCompare;

	}

	/// <summary>
	/// The steps run in order: swallow the release left over from opening, close the help overlay,
	/// follow a press or drag, and only then take a new press.
	/// </summary>
	void Update () {

		if (!guiActive) { //if gui closed - then gui inactive - nothing to handle
			return;
		}

		//quick fix for windows mouse down released after enable gui window
		if (waitMouseUp) {
			// Every input is ignored until the button goes up once.
			if (Input.GetMouseButtonUp (0)) {
				waitMouseUp = false;
			}
			return;
		}

		//info windows ON
		if (infoActive) {
			// While the help overlay is up, any release closes it and nothing else runs that
			// frame.
			if (Input.GetMouseButtonUp (0)) {
				infoActive = false;
			}
			return; //dont do anything else
		}

		if (mouseDownBag || mouseDrag) {
			//mouse down/drag + long duration check
			if (mouseDownBag) {
				if (waitForMouseDownInfo) {
					// Both timers count from the same press; compare is only armed after plain
					// info has been shown.
					if (Time.time - mouseDownStart > mouseDownInfo) {
						waitForMouseDownInfo = false;
						waitForMouseDownCompare = true;
						infoControl.ShowItemInfo (mouseItem, eItemFrom.loot, false);
						infoControl.toggleInfo (true);
					}
				}

				if (waitForMouseDownCompare) {
					if (Time.time - mouseDownStart > mouseDownCompare) {
						waitForMouseDownCompare = false;
						infoControl.ShowItemInfo (mouseItem, eItemFrom.loot, true);
						infoControl.toggleInfo (true);
					}
				}

				//slot dragging start --note(bag>space)
				if (Vector2.Distance (initMousePos, MousePosGUI ()) > boxSide * 0.3f) {
					infoControl.toggleInfo (false); //hide info when dragging item

					// Bag cells start two rows below the window top, so two rows are subtracted
					// first; with boxSide 100 a press at (250, 430) becomes (250, 230), which is
					// column 2, row 2, slot 2 + 2 * 5 = 12.
					Vector2 pos = new Vector2 (initMousePos.x, initMousePos.y - boxSide * 2); //pos in gui window = -2 container slots space
					int iSlot = Mathf.FloorToInt (pos.x / boxSide) +
					            Mathf.FloorToInt (pos.y / boxSide) * 5; //add drop slot

					gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient, null);
					// The slot is emptied when the drag starts, so a later Drop2Bag back to the
					// start position finds it free, and LootGold's bag scan cannot count dragged
					// gold twice.
					loot.bag [loot.page] [iSlot] = null; //slot emptied-dragging from it

					//clear second part of the big item in the slot;
					if (mouseItem.invBig) {
						// A big item holds the same reference in two cells five apart; the partner
						// above is checked first, then the one below.
						if (iSlot > 4 && loot.bag [loot.page] [iSlot - 5] == mouseItem) {
							loot.bag [loot.page] [iSlot - 5] = null;
						} 
						else {
							if (iSlot < 30 && loot.bag [loot.page] [iSlot + 5] == mouseItem) {
								loot.bag [loot.page] [iSlot + 5] = null;
							}
						}
					}

					mouseDrag = true;
					mouseDownBag = false;
				}
			}

			//mouse up
			if (Input.GetMouseButtonUp (0)) {
				if (mouseDrag) {
					// The release must be more than half a cell from the press to count as a move;
					// with boxSide 135 a drag starts past 40.5 px and only loots past 67.5 px.
					if (Vector2.Distance (initMousePos, MousePosGUI ()) > boxSide * 0.5f) {
                        if (mouseItem.type == eItemType.gold)
                        {
                                LootGold (mouseItem);
						} else {
							// Gold is routed to LootGold first because LootItem returns false for
							// gold.
							if (!LootItem (mouseItem, false))
							{
								gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient, null);
								Drop2Bag(mouseItem, initMousePos); //return to original place
							}
						}
					} else {
						Drop2Bag (mouseItem, initMousePos); //return to original place
						gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
					}
					infoControl.toggleInfo (false); //info always off when dragging
					mouseDrag = false;
					mouseItem = null;
				} else {//mouseDown and up on the same bag slot and no dragging
					// Press and release without a drag toggle plain info on, even if the
					// long-press info already appeared.
					if(mouseItem != null)
					{
						//item info
						infoControl.ShowItemInfo (mouseItem, eItemFrom.loot, false);
						infoControl.toggleInfo (true);
					}
				}

				mouseDownBag = false;
			}
		} else {
			//mouse down wasnt in the bag yet
			if (Input.GetMouseButtonDown (0)) {

				//InfoButton (upLeft corner) - Mouse down
				if (new Rect (0, 0, boxSide, boxSide).Contains (MousePosGUI ())) {
					// The info button is tested before the bag, so a press on it never starts a
					// drag.
					infoActive = true;
					infoControl.toggleInfo (false); //close item info window
					mouseItem = null;
				} 
				else { //not on info button
					
					mouseDownStart = Time.time; //mouse down duration for mouse down event
					waitForMouseDownInfo = true;
					initMousePos = MousePosGUI ();

					if (rectWinBag.Contains (initMousePos)) {
						//mouse down on the bag
						Vector2 pos = new Vector2 (initMousePos.x, initMousePos.y - boxSide * 2); //pos in gui window = -2 container slots space
						int iSlot = Mathf.FloorToInt (pos.x / boxSide) +
						            Mathf.FloorToInt (pos.y / boxSide) * 5;

						// The page count is checked first because the bag may have no pages.
						if (loot.bag.Count < loot.page + 1 || loot.bag [loot.page] [iSlot] == null) { //empty slot
							mouseItem = null;
							infoControl.toggleInfo (false); //no item here - close info window
						} else { //slot is occupied .. prepare for dragging
							ItemClass testItem = loot.bag [loot.page] [iSlot]; //item at the slot
							mouseItem = testItem; //item for dragging
							mouseDownBag = true;
						} 
					} else {//mouse down outside gui window > close
						// A press outside both the trade and inventory windows closes both; in the
						// hub the game is saved as well.
						if (!inventoryControl.rectWindow.Contains (initMousePos) && !rectWindow.Contains (initMousePos)) 
						{
							gameControl.setGUI (eGuiMode.trade, false); //close trade window
                            gameControl.setGUI (eGuiMode.inventory, false); //close inventory window
                            infoControl.toggleInfo (false); //close item info window

                            if (gameControl.dungeon.type == eLevelType.hub) {//save changes in inventory if any
                                gameControl.SaveGame();
                            }
                            
						} else {
							mouseItem = null;
						}
					}

				}

			}

		}

	} //end update

	/// <summary>
	/// Input.mousePosition has its origin at the bottom left and IMGUI at the top left; with
	/// Screen.height 1080, mouse y 1000 becomes 80.
	/// </summary>
	private Vector2 MousePosGUI(){ //remap mouse pos to gui coordinates [top left is 0,0]
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}

	//loot gold item
	private void LootGold(ItemClass newItem = null){

		// An item passed in is counted once here; the bag scan then takes any other gold stacks on
		// every page.
		bool somethingLooted = false;
		//its gold for dropping on GUI bag slots
		if (newItem != null) {
			if (newItem.type == eItemType.gold) {
			
				gameControl.dungeon.stats.lootedGold += newItem.priceSell;
				inventoryControl.gold += newItem.priceSell;
				lootControl.removeFromFloor (newItem);
                gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, newItem.sfxDrop);
            }
		}

		//its gold from the Bag [Loot all]
		//try to find all gold items in the bag (can be more stack created during dungeon crawl
		for (int p = 0; p < loot.bag.Count; p++) {
			for (int i = 0; i < 30; i++) {
                if (loot.bag[p][i] != null)
                {
                    if (loot.bag[p][i].type == eItemType.gold)
                    { //if item is gold
                        somethingLooted = true; //sfx - transfer coins
                        inventoryControl.gold += loot.bag[p][i].priceSell;
                        gameControl.dungeon.stats.lootedGold += loot.bag[p][i].priceSell;
                        lootControl.removeFromFloor(loot.bag[p][i]);
                        loot.bag[p][i] = null; //destroy gold bag item
                    }
                }
			}
		}

        //check for gold sfx
		if (somethingLooted) {
			gameControl.SfxPlay(eUIsoundType.tradeSell, eUIspeakerType.ambient, null);

            //shift bag if no more items
            loot.page = 0;
            // After gold leaves, the bag is rebuilt from the floor list from page 0; with no floor
            // items left the old pages stay as they are.
            if (lootControl.floorItems.Count > 0)
            {
                FillBag();//shift items in the bag 
            }
		}

    }

	//returns true if found a place for the item
	private bool LootItem(ItemClass newItem, bool silent = false){
		
		// Success is only reported after a body slot or inventory bag place was found, and only
		// then is the item removed from the floor.
		bool lootingSuccesful = false;
        if (newItem.type != eItemType.gold)
        { //else its gold - handled by LootGold
                                                 //try to find a new place for the item
            if (playerControl.checkItem(newItem))
            {
                // A non-null return is an item pushed out of its slot; it is placed again and the
                // new item goes to the inventory bag.
                ItemClass slotItem1 = inventoryControl.Drop2Body(newItem);// check for existing item in slot
                if (slotItem1 != null)
                {
                    inventoryControl.Drop2Body(slotItem1);//drop the item to a slot for double slotted items (e.g. dw:sword katar)
                    if (inventoryControl.Drop2Bag(newItem, Vector2.zero))
                    {
                        lootingSuccesful = true;
                    }
                }
                else
                {//usable item .. spend it
                    playerControl.AddItem(newItem, true);
                    lootingSuccesful = true;
                }
            }
            else
            {
                if (inventoryControl.Drop2Bag(newItem, Vector2.zero))
                { //inventory pos not specified .. find place in inventoyr
                    lootingSuccesful = true;
                }
            }

            if (lootingSuccesful)
            {
                //removed from view in tradebox
                lootControl.removeFromFloor(newItem);
            }

            // The drop sound plays even when looting fails; loot all passes silent to avoid one
            // sound per item.
            if (!silent)
            {
                gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, newItem.sfxDrop);
            }
        }

        return lootingSuccesful;
	}

    //dropping item in the bag
    private bool Drop2Bag(ItemClass newItem, Vector2 pos)
    {   //returns true if the destination was bagZone
        
        //mouse drop inside the bag window 
        if (newItem == null) {
            return false;
        } 
        // Vector2.zero, or any position on the left or top edge, means no drop position and
        // returns false.
        if (pos.x > 0f && pos.y > 0f) {

            pos.y = pos.y - (boxSide * 2); //pos in gui window = -2 container slots space
            int iSlot = Mathf.FloorToInt (pos.x / boxSide) +
                        Mathf.FloorToInt (pos.y / boxSide) * 5;

            if (loot.bag [loot.page] [iSlot] == null) { //slot empty

                // A big item is placed with its partner above if free, otherwise below; if neither
                // is free nothing is placed.
                if (newItem.invBig) { //check if above or below second part of equipSlot is occupied
                    if (iSlot > 4 && loot.bag [loot.page] [iSlot - 5] == null) {//upper slot
                        loot.bag [loot.page] [iSlot] = newItem;
                        loot.bag [loot.page] [iSlot - 5] = newItem;
                        return true;
                    } 
                    if (iSlot < 25 && loot.bag [loot.page] [iSlot + 5] == null) { //lower slot
                        loot.bag [loot.page] [iSlot] = newItem;
                        loot.bag [loot.page] [iSlot + 5] = newItem;
                        return true;
                    }
                    
				} else { //small item dropped on empty slot
					loot.bag [loot.page] [iSlot] = newItem;
					return true;
				}
			}
		}
		return false;
	}

	//prepare screen - open trade windows - load available loot and prepare swapping...
	public void EnableGUI() { //--trade window
        
		loot.page = 0;
        
        // FillBag does nothing unless guiActive is true at that point, so the window is switched
        // on before filling.
        gameControl.setGUI(eGuiMode.trade, true);
        
        FillBag();
        
        if(!gameControl.guiInfo[(int)eGuiMode.inventory].on){
             gameControl.setGUI(eGuiMode.inventory, true); //dont set when item window is on
        }
        
		hintSwipeTimeStart = Time.time;
	}

	//draw gui window
	void OnGUI(){

		if (!guiActive) { // if not set to be visible - dont show - at start etc.
			return;
		}

		//Bag view
		GUI.depth = 5;
		GUI.skin = guiSkinIblis;
		GUI.color = Color.white;

		//slots background - alway bottom (else items have to by redrawn on top)
		GUI.DrawTexture(new Rect(0 , (Screen.height - (5 * boxSide)), 5 * boxSide,5 * boxSide), texSlots, ScaleMode.StretchToFill, true);

		// The slot background is drawn before the items so the items end up on top of it.
		GUI.DrawTexture(new Rect(0 , 0, 5 * boxSide,5 * boxSide), texWindow, ScaleMode.StretchToFill, true);  //TexWindow
	
		//loot all button
		if(GUI.Button(rectFunctionCenter, texBtLootAll, "button") &&  lootControl.floorItems.Count > 0) {
			// Gold is collected first so those cells are null before the item pass, since LootItem
			// ignores gold.
			LootGold (null);
			for(int p = 0; p < loot.bag.Count; p++)
			{
				for(int s = 0; s < 30; s++)
				{
					if(loot.bag[p][s] != null)
					{
						if(LootItem (loot.bag[p][s], true)) //loot item and dropping silently without drop sfx
						{
							// The scan runs upward through the indexes, so a big item is met at
							// its upper cell and its lower cell is five further on.
							if(loot.bag[p][s].invBig){ //clear second part of the big slot
								loot.bag[p][s+5] = null;
							}
							loot.bag[p][s] = null;
						}
					}
				}//exit for s 0-30 (non gold pages bag scan)
			}
			gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient, null);
		}

		//previous bag page
		if(loot.page > 0) {
			if(GUI.Button(rectPrev, texPrevious)) {
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
				loot.page--;
			}
		}

		//next bag page
		if(loot.page < loot.bag.Count - 1) {
			if(GUI.Button(rectNext, texNext)) {
				gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient, null);
				loot.page++;
			}
		}

        //items slots
		if (loot.bag.Count > 0) {
			for (int i = 0; i < 30; i++) {
				if (loot.bag [loot.page] [i] != null) {
					// Only the upper cell of a big item has a matching cell five below, so it is
					// drawn once, two cells tall, from there.
					if (loot.bag [loot.page] [i].invBig) { //big item - 2 slots only -> picture from lower slot
						if (i < 25 && loot.bag [loot.page] [i + 5] == loot.bag [loot.page] [i]) {
							if (loot.bag [loot.page] [i] == mouseItem) { //item is dragged - just show slot
								GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide * 2), texSlotTypeBigSelected [(int)loot.bag [loot.page] [i].quality]);
							} else {
								GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide * 2), texSlotTypeBig [(int)loot.bag [loot.page] [i].quality]);
							}

							//icon
							GUI.DrawTexture (new Rect (rectBag [i].x, rectBag [i].y, boxSide, boxSide * 2), loot.bag [loot.page] [i].icon);

                            //quest and gold item no identified/inspected
                            if (loot.bag[loot.page][i].type != eItemType.gold && loot.bag[loot.page][i].type != eItemType.quest)
                            {
                                if (!loot.bag[loot.page][i].identified)
                                {
                                    GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y + (boxSide / 2), boxSide, boxSide), texUnknown);
                                }
                                if (!loot.bag[loot.page][i].examined)
                                {
                                    GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide), texUnseen);
                                }
                            }
						}
					} else { //small item
						if (loot.bag [loot.page] [i] == mouseItem) { //item is drag and dropped just show slot
							GUI.DrawTexture (rectBag [i], texSlotTypeSelected [(int)loot.bag [loot.page] [i].quality]);
						} else { //draw normal colored slot
							GUI.DrawTexture (rectBag [i], texSlotType [(int)loot.bag [loot.page] [i].quality]);
						}

						//icon
						GUI.DrawTexture (rectBag [i], loot.bag [loot.page] [i].icon);

                        //quest and gold item no identified/inspected
                        if (loot.bag[loot.page][i].type != eItemType.gold && loot.bag[loot.page][i].type != eItemType.quest)
                        {
                            if (!loot.bag[loot.page][i].identified)
                            {
                                GUI.DrawTexture(rectBag[i], texUnknown);
                            }
                            if (!loot.bag[loot.page][i].examined)
                            {
                                GUI.DrawTexture(rectBag[i], texUnseen);
                            }
                        }
                            
					}//end if loot.bag[loot.page][i].invBig
				}//end if loot.bag[loot.page][i] != null
			} //end i<30 slot&item null scan
            
		}//end if loot bag.count > 0
    

        //hint swipe
        if (gameControl.gameSettings.showHints && Time.time - hintSwipeTimeStart < 4) {
			// Alpha starts at 4 and reaches 0 at four seconds; only the last second is below 1.
			GUI.color = new Color (1, 1, 1, 4 - (Time.time - hintSwipeTimeStart));
			GUI.DrawTexture (rectHintSwipe, texHintSwipe, ScaleMode.StretchToFill); //swipe left
		}

		//info button
		if (!gameControl.gameSettings.showHints) {
			GUI.color = Color.white;
			GUI.DrawTexture (new Rect (0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true); 

		} else {
			//pulsating info background
			float amp = (Mathf.Sin (Time.time * 5f) + 2) / 3; //0,66 - 1
			// Brightness runs from 1/3 when the sine is -1 to 1 when it is 1, repeating about
			// every 1.26 s (2 pi / 5).
			GUI.color = new Color (amp, amp, amp, 1);
			GUI.DrawTexture (new Rect (0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true); 
		}


        //item info window
        GUI.color = Color.white;
        if (infoActive)
        {
            GUI.DrawTexture(new Rect(0, 0, 8 * boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true); //shows help when tap
        }

		//dragged item
		if (mouseDrag) {
			GUI.depth = 4;
			float lootSizeMod = Vector2.Distance (MousePosGUI (), initMousePos);
			lootSizeMod = Mathf.Clamp (lootSizeMod, 0, boxSide * 0.5f);
			// The distance is clamped to half a cell, so the dragged icon grows from 1x to at most
			// 1.5x.
			float lootSize = 1 + lootSizeMod / boxSide; //use to enlarge item when dragging from bag.
			GUI.color = Color.white;
			if (mouseItem.invBig) {
				GUI.DrawTexture (new Rect (MousePosGUI ().x - boxSide / 2, MousePosGUI ().y - boxSide, boxSide * lootSize, boxSide * 2 * lootSize), mouseItem.icon);
			} else {
				GUI.DrawTexture (new Rect (MousePosGUI ().x - boxSide / 2, MousePosGUI ().y - boxSide / 2, boxSide * lootSize, boxSide * lootSize), mouseItem.icon);
			}
		}

	}

	//update and put all floor loot into bag
	public void FillBag(){

		// The floor list is rebuilt from scratch on each call, so pages always match what is still
		// on the floor.
		if (!guiActive) { //if window not active - dont continue (in portrait not fullscreen mode)
			return;
		}

		lootItems.Clear ();
		foreach (LootClass l in lootControl.floorItems) {
			lootItems.Add (l.Item);
		}

		SortItems (lootItems, "all");

		// j is the next slot to try on the current page.
		int j = 0; //slot index
		ItemClass[] slots = new ItemClass [30]; //bag page 30 slots

        loot.bag.Clear();//clear old

		for (int i = 0; i < lootItems.Count; i++) {
			// Lower cells of big items are already filled, so this scan steps past them without a
			// separate check.
			while (j<30 && slots [j] != null) {//find new free slot_page for <bag> ... ignore null, big
				j++;
			}
			if (j < 30) {//if there is place on the page just add
				if (lootItems [i].invBig) {
					// A big item needs j below 25 so its lower cell j + 5 still fits on the page;
					// otherwise the page is closed.
					if (j < 25) {
						slots [j] = lootItems [i];
						slots [j + 5] = lootItems [i];
						j++; //iterate bagslot (8)
					} else {//need to add additional page
						loot.bag.Add (slots); //add full page 
						j=0; //iterate first slot
						slots = new ItemClass [30]; //add new page
						// Stepping i back retries the same item on the fresh page, so no item is
						// skipped.
						i--;
					}
				} else {//add little item to the slot
					slots [j] = lootItems [i];
					j++;
				}
			} else { //purse (bag) is full .. loop back to check for potential space - create a new page
				loot.bag.Add (slots); //filled, add page to bag
				j=0; //iterate first slot
				slots = new ItemClass [30]; //add new page
				i--;
			}
		} //end i<lootitems.Count
		// An empty floor adds no page, which leaves loot.bag empty; Update and OnGUI check Count
		// before indexing a page.
		if (j > 0) {
			loot.bag.Add (slots); //add non empty page to bag
		}
	}

	//called at initialize
	private void InitGUI(){

		//size in Pixels
		boxSide = Screen.height / 8;

		// boxSide is the screen height divided by 8 in integer division, so 1080 and 1087 both
		// give 135.
		rectWindow = new Rect (0, 0,  (5 * boxSide), Screen.height);
		rectWinBag = new Rect (0,  2 * boxSide,  5 * boxSide, 6*boxSide);
		rectPrev = new Rect (3 * boxSide, 1.1f * boxSide, boxSide, boxSide);
		rectNext = new Rect (4 * boxSide, 1.1f * boxSide, boxSide, boxSide);
		rectFunctionCenter = new Rect (1 * boxSide, 1.1f*boxSide , boxSide, boxSide); //loot all button

		// posHintSwipe is in cells, scaled by boxSide and offset from the screen centre.
		rectHintSwipe = new Rect(Screen.width/2 + posHintSwipe.xMin * boxSide, posHintSwipe.yMin * boxSide, posHintSwipe.width * boxSide, posHintSwipe.height * boxSide);

		for (int h = 0; h < 6; h++) {
			for (int w = 0; w < 5; w++) {
				// Slot index is row * 5 + column, matching the slot math used for presses and
				// drops.
				rectBag [h * 5 + w] = new Rect (w * boxSide, (h + 2) * boxSide, boxSide, boxSide);
			}
		}
	}

	private void SortItems(List<ItemClass> itemList, string sort){
		// An unknown sort key keeps CompareAll; List.Sort is not stable, so equal items may swap
		// order between fills.
		Comparison <ItemClass> compareMethod= ItemClass.CompareAll;
		switch (sort)
		{//no sorting by price - hard to compare
		case "lvl": compareMethod= ItemClass.CompareLvl; break;
		case "type": compareMethod = ItemClass.CompareType; break;
		case "weapon": compareMethod = ItemClass.CompareWeapon; break;
		case "quality": compareMethod = ItemClass.CompareQuality; break;
		case "all": compareMethod = ItemClass.CompareAll; break;
			case "sell": compareMethod = ItemClass.ComparePrizeSell; break;
			case "buy": compareMethod = ItemClass.ComparePrizeBuy; break; //hard to compare..

		}
		itemList.Sort (compareMethod);
	}
}
