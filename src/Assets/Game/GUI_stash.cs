using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/////////////////////////////////////////////////
//WHAT IS THIS:
//In this GUI you can store items that are in your inventory body, but you don't want to take with yourself in the dungeon

public class GUI_stash : MonoBehaviour {

	//graphics:
	[Header("Graphics")]
	public Texture2D texWindow; 
	public Texture2D[] texBagNumber;
	public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texInfo;
	private bool infoActive;

	//BAG:
	public List<ItemClass[]> bag; //like an array, but resizable
	public int bagNumber;
	public int bagNumberMax;

	//GUI:
	private float boxSide;

	public Rect rectWindow;
	private Rect rectBagSwitch;
	public Rect rectWinBag; //(0, 2, 5, 6)
	private Rect[] rectBag;

	public GUISkin guiSkinIblis;
	public bool guiActive;

	//Components:
	public Player_Control playerControl;
	private floorLoot lootControl;
	private trade_control tradeControl;
	private item_info infoControl;
	private Game_Control gameControl;
	private GUI_Inventory inventoryControl;
	private GUI_shop shopControl;

	//MOUSE:
	public bool waitMouseUp;
	private bool mouseDown;
	private bool mouseDrag;
	private Vector2 initMousePos;

	private Vector2 mousePos;
	private float mouseDownStart;
	private bool waitForMouseDownInfo;
	private float mouseDownInfo;
	private bool waitForMouseDownCompare;
	private float mouseDownCompare;

	private ItemClass mouseItem;

	public void Initialize() {
		
		//Get Components:
		inventoryControl=InstanceFinder.Find<GUI_Inventory>();
		playerControl=InstanceFinder.Find<Player_Control>();
		gameControl=InstanceFinder.Find<Game_Control>();
		infoControl=InstanceFinder.Find<item_info>();
		lootControl=InstanceFinder.Find<floorLoot>();
		tradeControl=InstanceFinder.Find<trade_control>();
		shopControl=InstanceFinder.Find<GUI_shop>();
		
		//Bag:
		bag=new List<ItemClass[]>();
		// Three 30-slot grids (5 columns by 6 rows) are always allocated, but only indices below
		// bagNumberMax are reached by the switch button and by Drop2Bag.
		bag.Add (new ItemClass[30]);
		bag.Add (new ItemClass[30]);
		bag.Add (new ItemClass[30]);

		bagNumber=0;
		bagNumberMax=1;

		// VIP players get a second bag, which also enables the bag switch button in OnGUI.
		if(shopControl.IsVip()) {
			bagNumberMax=2;
		}

		InitGUI();

		mouseDownInfo=gameControl.mouseDownDurationForInfo;
		mouseDownCompare=gameControl.mouseDownDurationForCompare;
	}

	void Update() {
		if(guiActive) {
		
			//CHECK FOR ANY INPUT:
			if(waitMouseUp) {
				if(Input.GetMouseButtonUp(0)) {
					waitMouseUp=false;
				}
				return;
			}
			if(infoActive) {
				if(Input.GetMouseButtonUp(0)) {
					infoActive=false;
				}
				return;
			}
			
			//MOUSE DRAG:
			if(mouseDown || mouseDrag) {
				if(mouseDown) {
					//CHECK FOR HOLD (for both info and compare):
					if(waitForMouseDownInfo) {
						// Holding the button first shows plain info after mouseDownInfo seconds,
						// then arms the compare view timed from the same press.
						if(Time.time-mouseDownStart>mouseDownInfo) {
							waitForMouseDownInfo=false;
							waitForMouseDownCompare=true;
							infoControl.ShowItemInfo(mouseItem,eItemFrom.stash,false);
							infoControl.toggleInfo(true);
						}
					}
					if(waitForMouseDownCompare) { //after some delay for ShowItemInfo the child override mode will be deactivated and the equiped item will be shown on the right
						if(Time.time-mouseDownStart>mouseDownCompare) {
							waitForMouseDownCompare=false;
							infoControl.ShowItemInfo(mouseItem,eItemFrom.stash,true);
							infoControl.toggleInfo(true);
						}
					}

					//CHECK IF TOO FAR FOR DRAGGING:
					if(Vector2.Distance(initMousePos,MousePosGUI())>boxSide/5) {
						infoControl.toggleInfo(false);
						gameControl.SfxPlay(eUIsoundType.itemPickup,eUIspeakerType.ambient,null);

						//delete from bag
						for(int i=0;i<bag[bagNumber].Length;i++) {
							if(bag[bagNumber][i]==mouseItem) {
								bag[bagNumber][i]=null;
							}
						}

						mouseDrag=true;
						mouseDown=false;
					}
				}
				if(Input.GetMouseButtonUp(0)) {
					//DROP OR OPEN INFO
					if(mouseDrag) {
						if(inventoryControl.rectWinBody.Contains(MousePosGUI())) {
							if(playerControl.checkItem(mouseItem)) { //if character can equip it
								//TAKE IT
								ItemClass oldItem=inventoryControl.Drop2Body(mouseItem);
								if(oldItem!=null) {
									//you exchanged an old item with a new one

									//bug fix: reset the old item, because it was reset with the sensitivity check.
									//you can´t use mouseItem, cause it might replace it with null, so use sensitivity check
									inventoryControl.Drop2Body(oldItem);

									if(!inventoryControl.Drop2Bag(mouseItem,Vector2.zero)) { //first risk to have a backpack with no space, then risk to loose the new item
										gameControl.SfxPlay(eUIsoundType.cannotCarry,eUIspeakerType.ambient,null);
										Drop2Bag(mouseItem,initMousePos); //couldn´t drop it back to the bags, drop to the last position from where it came
									}
								}
								else { //just add new item
									playerControl.AddItem(mouseItem,true);
									lootControl.removeFromFloor(mouseItem); //floor has different shortcut
								}
							}
							else { //you CAN´T equiped that item
								if(!inventoryControl.Drop2Bag(mouseItem,Vector2.zero)) {
									gameControl.SfxPlay(eUIsoundType.cannotCarry,eUIspeakerType.ambient,null);
									Drop2Bag(mouseItem,initMousePos); //couldn´t drop it back to the bags, drop to the last position from where it came
								}
							}
						}
						else if(inventoryControl.rectWinBag.Contains(MousePosGUI())) { //MOVE
							if(!inventoryControl.Drop2Bag(mouseItem,MousePosGUI())) {
								gameControl.SfxPlay(eUIsoundType.cannotCarry,eUIspeakerType.ambient,null);
								Drop2Bag(mouseItem,initMousePos); //couldn´t drop it back to the bags, drop to the last position from where it came
							}
						}
						else if(rectWindow.Contains(MousePosGUI())) { //MOVE
							//DROP IT IN THE NEW GRID
							Drop2Bag(mouseItem,MousePosGUI());
							gameControl.SfxPlay(eUIsoundType.user,eUIspeakerType.item,mouseItem.sfxDrop);
							
							//reset:
							mouseDrag=false;
							mouseDown=false;
							
							infoControl.toggleInfo(false);
						}
						else { //DROP ON FLOOR
							//DROP ON FLOOR:
							lootControl.addToFloor(mouseItem,playerControl.transform.position,false);
							// mouseItem is null from here on, so return before the shared drop
							// sound below dereferences it.
							mouseItem=null;
							mouseDrag=false;
							mouseDown=false;

							//HIDE ITEM INFO, or it will show up on the right side:
							infoControl.toggleInfo(false);

							return;
						}

						//	SOUND
						gameControl.SfxPlay(eUIsoundType.user,eUIspeakerType.item,mouseItem.sfxDrop);

						//	mouseitem back to null
						mouseItem=null;
					}
					else if(mouseItem!=null) { //INFO:
						//INFO:
						infoControl.ShowItemInfo(mouseItem,eItemFrom.stash,false);
						infoControl.toggleInfo(true);
					}

					//reset:
					mouseDrag=false;
					mouseDown=false;
				}

			}
			
			else {
			//NOT MOUSE DRAG: check if mouse button down:
				
				if(Input.GetMouseButtonDown(0)) {
					//MOUSE JUST DOWN:
					mouseDownStart=Time.time;
					waitForMouseDownInfo=true; //for seeing information
					
					mousePos=MousePosGUI();
					
					if(rectWindow.Contains(mousePos)) {
					//INSIDE WINDOW
						//DOWN ONTO QUESTION MARK FOR INFO:
						if(new Rect(0,0,boxSide,boxSide).Contains(mousePos)) {
							infoActive=true;
							infoControl.toggleInfo(false);
							mouseItem=null;
						}
						//ON BAG?
						else if(rectWinBag.Contains(mousePos)) {
							
							// The bag grid starts two rows below the window top. E.g. boxSide 100
							// and mouse (250, 350) give (250, 150), so x=2, y=1, id=7.
							Vector2 posTemp=new Vector2(mousePos.x,mousePos.y-2*boxSide);
							
							int x=Mathf.FloorToInt(posTemp.x/boxSide);
							int y=Mathf.FloorToInt(posTemp.y/boxSide);
							int id=x+y*5;
							
							if(bag[bagNumber][id]!=null) {
								mouseItem=bag[bagNumber][id];
								initMousePos=mousePos;
								mouseDown=true;
							}
							else { //NO ITEM THERE:
								mouseItem=null;
								infoControl.toggleInfo(false);
								return;
							}
						}
						else {
							mouseItem=null;
						}
					} 
					//ON INVENTORY
					else if(inventoryControl.guiActive && inventoryControl.rectWindow.Contains(mousePos)) {
						mouseItem=null;
					}
					else {
						//outside stash, close stash:
						mouseItem=null;
						// Closing the stash also closes the inventory and saves the stash. The
						// full game is saved only in the hub.
						gameControl.setGUI(eGuiMode.inventory,false);
						gameControl.setGUI(eGuiMode.stash,false);
						infoControl.toggleInfo(false);
						if (gameControl.dungeon.type == eLevelType.hub){
							gameControl.SaveGame();
						}
						gameControl.SaveStash();
					}
				}
			}
		}
	}

	private Vector2 MousePosGUI() {
		// Input.mousePosition has its origin bottom-left and GUI uses top-left, so y is flipped.
		return new Vector2( Input.mousePosition.x, Screen.height-Input.mousePosition.y);
	}

	/// <summary>
	/// Tries the cell under pos first, then the first free cell in the bags. Returns false if the
	/// item is null or no space exists. With pos at zero, y becomes -2 and id -10, so the target
	/// check fails and only the search runs.
	/// </summary>
	public bool Drop2Bag(ItemClass newItem, Vector2 pos = new Vector2()) { //based on a position
		if(newItem==null){
			return false;
		}
		//RETURN true if dropped successfully
	//WARNING: things get complicated, because the big items works on y, y+1, that can lead to troubles

		pos.y-=2*boxSide; //deal just with bag contents

		//calculate new BAG ID:
		int x=Mathf.FloorToInt(pos.x/boxSide); //0-4
		int y=Mathf.FloorToInt(pos.y/boxSide); //0-5
		int id=x+y*5;

		//check if there on the new grid:
		if(id>=0 && id<bag[bagNumber].Length && bag[bagNumber][id]==null) {
			if(newItem.invBig) {
				//go up
				if(id<5*5) {
					if(bag[bagNumber][id+5]==null) {
						//build
						bag[bagNumber][id]=newItem;
						bag[bagNumber][id+5]=newItem;
						return true;
					}
				}
				//down
				if(id>4) {
					if(bag[bagNumber][id-5]==null) {
						//build
						bag[bagNumber][id]=newItem;
						bag[bagNumber][id-5]=newItem;
						return true;
					}
				}
			}
			else { //normal
				bag[bagNumber][id]=newItem;
				return true;
			}
		}
		//find new place:
		for(int a=0;a<bagNumberMax;a++) { //for possible two bags
			for(int i=0;i<6;i++) {
				for(int j=0;j<5;j++) {
					if(bag[bagNumber][i*5+j]==null) {
						if(newItem.invBig) {
							//go up
							if(i<5) {
								if(bag[bagNumber][(i+1)*5+j]==null) {
									//build
									bag[bagNumber][i*5+j]=newItem;
									bag[bagNumber][(i+1)*5+j]=newItem;
									return true;
								}
							}
						}
						else {
							bag[bagNumber][i*5+j]=newItem;
							return true;
						}
					}
				}
			}
			//not in the current bag, check other bag:
			bagNumber++;
			if(bagNumber==bagNumberMax) {
				bagNumber=0;
			}
		}
		//NOT A SINGLE GRID FOUND!
		return false;
	}


	void OnGUI() {
		if(guiActive) {

			GUI.skin=guiSkinIblis;
			GUI.depth=5;
			
		//randfällige Bugs beheben:
			if(gameControl.guiInfo[(int)eGuiMode.inventory].on==false) { //if stash is open, have to open inv, too.
				gameControl.setGUI(eGuiMode.inventory,true); //objects have to be activated, if opened as child not from the original object -> bad to cascade
			}

		//GUI:
			//Window:
			GUI.DrawTexture(new Rect(0,0,5*boxSide,Screen.height),texWindow);
			if(bagNumberMax>1) {
			if(GUI.Button(rectBagSwitch,texBagNumber[bagNumber],"button")) {
				gameControl.SfxPlay(eUIsoundType.bagChange,eUIspeakerType.ambient,null);
				bagNumber++;
				if(bagNumber==bagNumberMax) {
					bagNumber=0;
				}
			}
			}

			//Bag:
			for(int i=0;i<30;i++) {
				if(bag[bagNumber][i]!=null) {
					if(bag[bagNumber][i].invBig) {
						// A big item is drawn once, from its upper cell, with a double-height
						// rect. Its lower cell draws nothing.
						if(i<5*5 && bag[bagNumber][i+5]==bag[bagNumber][i]) {
							if(bag[bagNumber][i]==mouseItem) {
								GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2),tradeControl.texSlotTypeBigSelected[(int)bag[bagNumber][i].quality]);
							}
							else {
								GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2),tradeControl.texSlotTypeBig[(int)bag[bagNumber][i].quality]);
							}
							GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide*2),bag[bagNumber][i].icon);
							if(bag[bagNumber][i].identified==false) {
								// On a big item, the unknown overlay is shifted half a cell down
								// to sit centred in the two-cell slot.
								GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y+boxSide/2,boxSide,boxSide),tradeControl.texUnknown);
							}
						}
					}
					else {
						if(bag[bagNumber][i]==mouseItem) {
							GUI.DrawTexture(rectBag[i],tradeControl.texSlotTypeSelected[(int)bag[bagNumber][i].quality]);
						}
						else {
							GUI.DrawTexture(rectBag[i],tradeControl.texSlotType[(int)bag[bagNumber][i].quality]);
						}
						GUI.DrawTexture(rectBag[i],bag[bagNumber][i].icon);
						if(bag[bagNumber][i].identified==false) {
							GUI.DrawTexture(new Rect(rectBag[i].x,rectBag[i].y,boxSide,boxSide),tradeControl.texUnknown);
						}
					}
				}
			}

			//Info
			if(gameControl.gameSettings.showHints) {
				// Sine in [-1,1] gives a brightness pulsing between 1/3 and 1 to draw attention to
				// the hint button.
				float col=(Mathf.Sin(Time.time*5)+2)/3;
				GUI.color=new Color(col,col,col,1f);
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide),texBtInfoStrong);
			}
			else {
				GUI.color=Color.white;
				GUI.DrawTexture(new Rect(0,0,boxSide,boxSide),texBtInfo);
			}
			GUI.color=Color.white;
			//Info Image:
			if(infoActive) {
				GUI.DrawTexture(new Rect(0,0,8*boxSide,Screen.height),texInfo);
			}
		
			//MOUSE DRAG:
			if(mouseDrag) {
				// A lower depth draws the dragged icon over the windows.
				GUI.depth=4;
				if(mouseItem.invBig) {
					// Centres the icon on the cursor, a big item being two cells high.
					GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2,MousePosGUI().y-boxSide,boxSide,boxSide*2),mouseItem.icon);
				}
				else {
					GUI.DrawTexture(new Rect(MousePosGUI().x-boxSide/2,MousePosGUI().y-boxSide/2,boxSide,boxSide),mouseItem.icon);
				}
			}

		}
	}

	private void InitGUI() {
		// Integer division, so the result is truncated, e.g. height 900 gives 112. Eight rows fill
		// the screen: two header rows plus six bag rows.
		boxSide=Screen.height/8;
		
		rectWindow=new Rect(0,0,5*boxSide,Screen.height);
		rectWinBag=new Rect(0,2*boxSide,5*boxSide,6*boxSide);
		rectBagSwitch=new Rect(4*boxSide,1*boxSide,boxSide,boxSide);
		rectBag=new Rect[30];
		for(int i=0;i<6;i++) {
			for(int j=0;j<5;j++) {
				// Cell i is column i%5 and row i/5, offset by the two header rows, matching the id
				// math in Update and Drop2Bag.
				rectBag[i*5+j]=new Rect(j*boxSide,(i+2)*boxSide,boxSide,boxSide);
			}
		}
	}
}
