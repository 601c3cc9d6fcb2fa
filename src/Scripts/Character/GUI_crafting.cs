/*
 * Runs a crafting window with a 5-by-3 slot bag: the player drops items in, sees what they would
 * combine into, and crafts it for a gold refund. Placing an item with drop2Bag and dragging one
 * out in Update both update bagItems and then call CraftItem, which rebuilds the craftedItem
 * preview from those inputs. OnGUI draws the bag, the preview and the craft button. Update handles
 * pressing, holding for info, dragging and dropping between this bag, the inventory's body and bag
 * windows, and the floor. Initialize must run first, because it fetches the other controllers,
 * allocates the bag and lays out the slot rectangles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class GUI_crafting : MonoBehaviour
{
    /// <summary>
    /// drop2Bag plays one of these, picked at random, on each placement unless the magic-find clip
    /// applies.
    /// </summary>
    public AudioClip[] clipSheep;
    public AudioClip clipSheepMagic;
    public AudioMixerGroup mixerUI;
    /// <summary>
    /// Created in Initialize as a non-spatial, non-looping source routed to mixerUI, so the drop
    /// clips play as flat UI sound.
    /// </summary>
    private AudioSource thisAudio;

    [Serializable]
    public struct structCraftScale {
        public eItemQuality quality;
        public int qualityScale;
        public int qualityTable;
        public int lvlBonus;
        public int monLvlBonus;
    }
    /// <summary>
    /// CraftItem indexes this with (int)quality, and its quality scan reads entries from rare up to
    /// the last enum value, so it needs one entry per eItemQuality value in enum order.
    /// </summary>
    public structCraftScale[] craftScale;
    /// <summary>
    /// Glyphs for the monster-level indicator in OnGUI: charArrow for the inner steps, charArrowEnd
    /// for the top one, and charArrowFull for the top one when the bonus is at its cap of 9.
    /// </summary>
    private string charArrow = "|";
    private string charArrowEnd = "^";
    private string charArrowFull = "▲";

    /// <summary>
    /// Preview of the crafted result. It is filled by CraftItem; a default value (item null) means
    /// there is nothing to craft, and OnGUI then hides the button and the "You get" text.
    /// </summary>
    private struct structRecipe {
        public int qLvl;
        public int mLvl;
        public eItemType itemType;
        public eItemQuality quality;
        public eWeaponType weaponType;
        public bool twoHand;
        public Texture2D icon;
        public bool invBig;
        public ItemClass item;
        public bool magicFind;
        public int goldRefund;
    }

    public Texture2D texWindow;
    public Texture2D texSlots;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfo;
    /// <summary>
    /// While set, the help overlay is drawn and Update ignores all input until the left button is
    /// released.
    /// </summary>
    bool infoActive;
    public Texture2D texBtCraft;
    public Texture2D texGold;
    
    public bool guiActive;
    public bool mouseDrag;
    public Color colorHeader;

    private Vector2 initMousePos;
    private ItemClass mouseItem;
    private bool mouseDown;

    /// <summary>
    /// Public so other code can set it; while true, Update swallows input until the next
    /// left-button release.
    /// </summary>
    public bool waitMouseUp;

    /// <summary>
    /// Pixel side of one slot, set once in initGUI from the screen height. All layout, hit tests
    /// and slot-index maths are multiples of it.
    /// </summary>
    private float boxSide;
    public Rect rectWindow;
    public Rect rectWinBag;
    private Rect rectFunctionCenter;
    private Rect[] rectBag;

    /// <summary>
    /// mouseDownStart is the time of the press; the two wait flags step a held press first to item
    /// info and then to the comparison view.
    /// </summary>
    float mouseDownStart;
    bool waitForMouseDownInfo;
    private float mouseDownInfo;
    bool waitForMouseDownCompare;
    private float mouseDownCompare;

    /// <summary>
    /// Fifteen slots, row-major and five wide. A big item fills two slots in the same column, and
    /// both slots hold the same object.
    /// </summary>
    public ItemClass[] bag;
    /// <summary>
    /// Each input item appears here once, even when it fills two slots. CraftItem reads only this
    /// list, so every change to bag must be matched here.
    /// </summary>
    List<ItemClass> bagItems;

    private structRecipe craftedItem;

    private trade_control tradeControl;
    private item_control itemControl;
    private item_info infoControl;
    private GUI_Inventory inventoryControl;
    private Game_Control gameControl;
    private floorLoot lootControl;
    public Player_Control playerControl;

    public GUISkin guiSkinIblis;

    public void Initialize()
    {
        // The source is added at runtime, so calling Initialize twice would add a second
        // AudioSource.
        thisAudio = gameObject.AddComponent<AudioSource>();
        thisAudio.spatialBlend = 0;
        thisAudio.playOnAwake = false;
        thisAudio.loop = false;
        thisAudio.outputAudioMixerGroup = this.mixerUI;

        tradeControl = InstanceFinder.Find<trade_control>();
        itemControl = InstanceFinder.Find<item_control>();
        playerControl = InstanceFinder.Find<Player_Control>();
        infoControl = InstanceFinder.Find<item_info>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        lootControl = InstanceFinder.Find<floorLoot>();
        gameControl = InstanceFinder.Find<Game_Control>();

        // Allocate the bag before initGUI, which fills rectBag.
        bag = new ItemClass[15];
        rectBag = new Rect[15];
        bagItems = new List<ItemClass>();

        initGUI();

        // Hold thresholds in seconds, copied once from gameControl; later changes there are not
        // seen.
        mouseDownInfo = gameControl.mouseDownDurationForInfo;
        mouseDownCompare = gameControl.mouseDownDurationForCompare;
    }

    void Update() {
        // Input is handled in priority order: waiting for release, then the info overlay, then an
        // active press or drag, then a new press.
        if (guiActive) {
            if (waitMouseUp) {
                if (Input.GetMouseButtonUp(0)) {
                    waitMouseUp = false;
                }
                return;
            }

            if (infoActive) {
                if (Input.GetMouseButtonUp(0)) {
                    infoActive = false;
                }
                return;
            }

            if (mouseDown || mouseDrag) {
                if (mouseDown) {
                    // Holding longer than mouseDownInfo shows the item info; holding past
                    // mouseDownCompare switches to the comparison view. Each step fires once,
                    // because its flag is cleared.
                    if (waitForMouseDownInfo && Time.time - mouseDownStart > mouseDownInfo) {
                        waitForMouseDownInfo = false;
                        waitForMouseDownCompare = true;
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.loot);
                        infoControl.toggleInfo(true);
                    }
                    if (waitForMouseDownCompare && Time.time - mouseDownStart > mouseDownCompare) {
                        waitForMouseDownCompare = false;
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.loot, true);
                        infoControl.toggleInfo(true);
                    }
                    // Moving more than 0.3 of a slot from the press point turns the press into a
                    // drag. The item is taken out of both bag and bagItems and the preview is
                    // recomputed without it.
                    if (Vector2.Distance(initMousePos, mousePosGUI()) > boxSide * 0.3f) {
                        infoControl.toggleInfo(false);
                        Vector2 temp = new Vector2(initMousePos.x, initMousePos.y - (2 * boxSide));
                        // Slot index from the press point. The bag starts two slots down, so with
                        // boxSide 100 a press at (250, 330) gives column 2, row 1, slot 7.
                        int pos = Mathf.FloorToInt(temp.x / boxSide) + (Mathf.FloorToInt(temp.y / boxSide) * 5);
                        gameControl.SfxPlay(eUIsoundType.itemPickup, eUIspeakerType.ambient);
                        bagItems.Remove(bag[pos]);
                        CraftItem();
                        bag[pos] = null;
                        // A big item also fills the slot above or below, so that half is cleared
                        // as well.
                        if (mouseItem.invBig) {
                            if (pos > 4 && bag[pos - 5] == mouseItem) {
                                bag[pos - 5] = null;
                            } else if (pos < 30 && bag[pos + 5] == mouseItem) {
                                bag[pos + 5] = null;
                            }
                        }
                        mouseDrag = true;
                        mouseDown = false;
                    }
                }
                if (Input.GetMouseButtonUp(0)) {
                    // A drop that finds no place anywhere goes back into this bag near where the
                    // drag began, with the cannot-carry sound.
                    if (mouseDrag) {
                        // Drop to character body.
                        if (inventoryControl.rectWinBody.Contains(mousePosGUI())) {
                            // If the player can use the item, it goes to the body. When Drop2Body
                            // returns an item, that item is passed to Drop2Body again and the
                            // dragged item is tried in the inventory bag instead.
                            if (playerControl.checkItem(mouseItem)) {
                                ItemClass tempitem = inventoryControl.Drop2Body(mouseItem);
                                if (tempitem != null) {
                                    inventoryControl.Drop2Body(tempitem);
                                    if (!inventoryControl.Drop2Bag(mouseItem, Vector2.zero)) {
                                        gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
                                        this.drop2Bag(mouseItem, initMousePos);
                                    }
                                } else {
                                    playerControl.AddItem(mouseItem);
                                }
                            } else if (!inventoryControl.Drop2Bag(mouseItem, Vector2.zero)) {
                                gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
                                this.drop2Bag(mouseItem, initMousePos);
                            }
                        } else if (inventoryControl.rectWinBag.Contains(mousePosGUI())) {
                            if (!inventoryControl.Drop2Bag(mouseItem, mousePosGUI())) {
                                gameControl.SfxPlay(eUIsoundType.cannotCarry, eUIspeakerType.ambient);
                                this.drop2Bag(mouseItem, initMousePos);
                            }
                        }

                        else if (rectWinBag.Contains(mousePosGUI())) {
                            // Dropped on this bag: placed at the pointer, or drop2Bag finds
                            // another free slot.
                            this.drop2Bag(mouseItem, mousePosGUI());
                        } else if (rectWindow.Contains(mousePosGUI())) {
                            // Dropped elsewhere in the crafting window: put back using the
                            // original press position.
                            this.drop2Bag(mouseItem, initMousePos);
                        } else {
                            // Dropped outside every window: the item goes to the floor at the
                            // player's position. The early return skips the drop sound below.
                            lootControl.addToFloor(mouseItem, playerControl.transform.position);
                            mouseItem = null;
                            mouseDrag = false;
                            mouseDown = false;
                            infoControl.toggleInfo(false);
                            return;
                        }
                        // mouseItem is cleared only after its drop sound has been read.
                        gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.item, mouseItem.sfxDrop);
                        infoControl.toggleInfo(false);
                        mouseDrag = false;
                        mouseDown = false;
                        mouseItem = null;
                    }
                    else if (mouseItem != null) {
                        infoControl.ShowItemInfo(mouseItem, eItemFrom.loot);
                        infoControl.toggleInfo(true);
                    }
                    mouseDown = false;
                }
            }
            else if (Input.GetMouseButtonDown(0)) {
                // Info button
                if (new Rect(0, 0, boxSide, boxSide).Contains(mousePosGUI())) {
                    infoActive = true;
                    infoControl.toggleInfo(false);
                    mouseItem = null;
                } else {
                    mouseDownStart = Time.time;
                    waitForMouseDownInfo = true;
                    initMousePos = mousePosGUI();
                    if (rectWinBag.Contains(initMousePos)) {
                        Vector2 temp = new Vector2(initMousePos.x, initMousePos.y - (2 * boxSide));
                        int pos = Mathf.FloorToInt(temp.x / boxSide) + (Mathf.FloorToInt(temp.y / boxSide) * 5);

                        // An empty slot clears the selection and starts no press.
                        if (bag[pos] == null) {
                            mouseItem = null;   // Just in case.
                            infoControl.toggleInfo(false);
                            return;
                        }

                        mouseItem = bag[pos];
                        mouseDown = true;
                    } else if (!inventoryControl.rectWindow.Contains(initMousePos) && !rectWindow.Contains(initMousePos)) {
                        EmptyBag(true);
                        bagItems.Clear();
                        craftedItem = new structRecipe();
                        gameControl.setGUI(eGuiMode.crafting, false);
                        gameControl.setGUI(eGuiMode.inventory, false);
                        infoControl.toggleInfo(false);

                        gameControl.SaveGame();
                    } else {
                        // Inside the window but outside the bag, the press only clears the
                        // selection.
                        mouseItem = null;
                    }
                }
            }
        }
    }

    public Vector2 mousePosGUI() {
        // Input.mousePosition has its origin at the bottom-left, while GUI rects use the top-left,
        // so y is flipped.
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Clears every slot. The top half of a big item is visited first, so its lower duplicate is
    /// cleared with it and never handled twice. When drop is true, each item goes to the body, the
    /// inventory bag or the floor, in that order. bagItems and craftedItem are left for the caller.
    /// </summary>
    private void EmptyBag(bool drop = false) {
        for (int p = 0; p < 15; p++) {
            if (bag[p] != null) {
                ItemClass thisItem = bag[p];
                if (thisItem.invBig) {
                    if (p < 10 && bag[p + 5] == thisItem) {
                        bag[p + 5] = null;
                    }
                }
                bag[p] = null;
                if (drop) {
                    if (playerControl.checkItem(thisItem)) {
                        ItemClass tempitem = inventoryControl.Drop2Body(thisItem);
                        if (tempitem != null) {
                            inventoryControl.Drop2Body(tempitem);
                            if (!inventoryControl.Drop2Bag(thisItem, Vector2.zero)) {
                                lootControl.addToFloor(thisItem, playerControl.transform.position);
                            }
                        } else {
                            playerControl.AddItem(thisItem);
                        }
                    } else if (!inventoryControl.Drop2Bag(thisItem, Vector2.zero)) {
                        lootControl.addToFloor(thisItem, playerControl.transform.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds newItem to bagItems and the preview before searching for a slot, then rolls both back
    /// if no slot is free. It returns whether the item was placed. A position with a zero or
    /// negative coordinate, including the default, skips the preferred slot and goes straight to
    /// the search.
    /// </summary>
    public bool drop2Bag(ItemClass newItem, Vector2 pos = new Vector2()) {
        if (newItem == null) {
            return false;
        }
        this.bagItems.Add(newItem);
        this.CraftItem();

        //sheep Sfx test
        bool sheepMagic = false;
        // The magic clip plays only on the last arcade stage while sgOpen is false, and only for
        // an item with a property whose first component is findMagic.
        if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && !gameControl.arcade.sgOpen && newItem.property != null && newItem.property.Count > 0) {
            foreach (PropertyClassNew tagData in newItem.property) {
                if (tagData.totalComponent != null && tagData.totalComponent.Count > 0 && tagData.totalComponent[0] == eCompType.findMagic) {
                    sheepMagic = true;
                }
            }
        }

        if (sheepMagic) {
            thisAudio.clip = clipSheepMagic;
        } else {
            thisAudio.clip = clipSheep[UnityEngine.Random.Range(0, clipSheep.Length)];
        }
        thisAudio.Play();

        if (pos.x > 0 && pos.y > 0) {

            pos.y = pos.y - boxSide * 2;
            // Same index formula as in Update. Callers pass points inside the bag, or the fixed
            // centre point used by the craft button.
            int finalPos = Mathf.FloorToInt(pos.x / boxSide) + (Mathf.FloorToInt(pos.y / boxSide) * 5);

            if (bag[finalPos] == null) {
                if (newItem.invBig) {
                    // A big item first tries to take the slot above the target, then the slot
                    // below. If neither is free it falls through to the search.
                    if (finalPos > 4 && bag[finalPos - 5] == null) {
                        bag[finalPos] = newItem;
                        bag[finalPos - 5] = newItem;
                        return true;
                    } else if (finalPos < 10 && bag[finalPos + 5] == null) {
                        bag[finalPos] = newItem;
                        bag[finalPos + 5] = newItem;
                        return true;
                    }
                } else {
                    bag[finalPos] = newItem;
                    return true;
                }

            }
        }

        // Bad Place, let's search something else
        for (int y = 0; y < 3; y++) {
            for (int x = 0; x < 5; x++) {
                // Search row by row from the top-left. A big item needs the slot directly below as
                // well, so it can only start in rows 0 and 1.
                if (bag[(y * 5) + x] == null) {
                    if (newItem.invBig) {
                        if (y < 2 && bag[((y + 1) * 5) + x] == null) {
                            bag[(y * 5) + x] = newItem;
                            bag[((y + 1) * 5) + x] = newItem;
                            return true;
                        }
                    } else {
                        bag[(y * 5) + x] = newItem;
                        return true;
                    }

                }
            }
        }
        // No room: undo the bagItems addition so the preview matches the bag again.
        this.bagItems.Remove(newItem);
        this.CraftItem();
        return false;
    }

    /// <summary>
    /// Screen position for a slot index in a five-wide grid anchored to the right edge, starting
    /// five slots down. With boxSide 100, slot 7 gives (Screen.width - 300, 600).
    /// </summary>
    public Vector2 Bag2Pos(int bagPos) {
        return new Vector2(Screen.width - ((5 - bagPos % 5) * boxSide), 5 * boxSide + (bagPos / 5) * boxSide);
    }

    /// <summary>
    /// Opens the inventory alongside crafting only if it is not already open.
    /// </summary>
    public void EnableGUI() {
        gameControl.setGUI(eGuiMode.crafting, true);
        if (!gameControl.guiInfo[(int)eGuiMode.inventory].on) {
            gameControl.setGUI(eGuiMode.inventory, true);
        }
    }

    /// <summary>
    /// Builds the preview from bagItems, stores it in craftedItem and returns the new item. It
    /// returns null and clears craftedItem when fewer than two items are in the list or none of
    /// them counts. Each call creates a new item through itemControl, and the type choice can be
    /// random on ties, so the preview can change on every call.
    /// </summary>
    private ItemClass CraftItem() {
        ItemClass finalItem = null;

        if (bagItems.Count > 1) {

            structRecipe thisRecipe = new structRecipe();

            // Process imput items and average their parameters.
            int qualityScale = 0;
            int lvlBonus = 0;
            int monLvlBonus = 0;
            int[] itemTypeCounter = new int[Enum.GetNames(typeof(eItemType)).Length];
            int[] weaponTypeCounter = new int[Enum.GetNames(typeof(eWeaponType)).Length];
            float twoHandCounter = 0.0f;
            int bagItemsCount = 0;

            foreach (ItemClass item in bagItems) {
                // Inputs whose quality is the enum's default value are skipped entirely: they add
                // nothing to the sums, the counts or the refund.
                if (item.quality == default(eItemQuality)) {
                    continue;
                }
                if (item.property != null && item.property.Count > 0) {
                    foreach (PropertyClassNew tagData in item.property) {
                        if (tagData.totalComponent != null && tagData.totalComponent.Count > 0 && tagData.totalComponent[0] == eCompType.findMagic) {
                            thisRecipe.magicFind = true;
                        }
                    }
                }
                bagItemsCount++;
                // Sums per-quality points and bonuses from craftScale, so each input's
                // contribution depends only on its quality.
                qualityScale += craftScale[(int)item.quality].qualityScale;
                lvlBonus += craftScale[(int)item.quality].lvlBonus;
                monLvlBonus += craftScale[(int)item.quality].monLvlBonus;
                itemTypeCounter[(int)item.type]++;
                if (item.type == eItemType.melee || item.type == eItemType.ranged) {
                    weaponTypeCounter[(int)item.wType]++;
                    // Bows are not counted as two-handed here; the weapon-type step below sets
                    // twoHand for them anyway.
                    if (item.twoHand && item.wType != eWeaponType.bow) {
                        twoHandCounter++;
                    }
                }

                thisRecipe.qLvl += item.qLvl;
                // Each counted input refunds a tenth of its sell price, truncated, so a price of
                // 95 refunds 9.
                thisRecipe.goldRefund += (int)(item.priceSell * 0.1f);
            }
            if (bagItemsCount == 0) {
                craftedItem = new structRecipe();
                return null;
            }
            // Average level scaled up by 5% per counted input, truncated, plus the summed bonus.
            // Levels 10, 12 and 14 average 12; 12 × 1.15 = 13.8, truncated to 13, then lvlBonus is
            // added.
            thisRecipe.qLvl /= bagItemsCount;
            thisRecipe.qLvl = (int)(thisRecipe.qLvl * (1f + (bagItemsCount * 0.05f)));
            thisRecipe.qLvl += lvlBonus;
            // The monster-level bonus is capped at 9, which also bounds the indicator drawn in
            // OnGUI.
            if (monLvlBonus > 9) {
                monLvlBonus = 9;
            }
            thisRecipe.mLvl = thisRecipe.qLvl + monLvlBonus;
            // The divisor includes non-weapon inputs. With one two-hander among two inputs the
            // share is 0.5, so the result is two-handed.
            twoHandCounter /= bagItemsCount;
            if (twoHandCounter >= 0.5f) {
                thisRecipe.twoHand = true;
            }

            // Quality calculation
            for (int q = Enum.GetNames(typeof(eItemQuality)).Length - 1; q >= (int)eItemQuality.rare; q--) {
                // The scan starts at the last quality value and steps down toward rare. It keeps
                // the last value whose qualityTable the sum reaches and stops at the first it does
                // not. If even the last value fails, quality stays at the enum default.
                if (qualityScale >= craftScale[q].qualityTable) {
                    thisRecipe.quality = (eItemQuality)q;
                } else {
                    break;
                }
            }


            // Type calculation
            int typeCounter = 0;
            // The most frequent input type wins; every type that ties with it is collected, and
            // one is picked at random.
            foreach (int i in itemTypeCounter) {
                if (i > typeCounter) {
                    typeCounter = i;
                }
            }
            List<eItemType> tempType = new List<eItemType>();
            for (int x = 0; x < Enum.GetNames(typeof(eItemType)).Length; x++) {
                if (itemTypeCounter[x] == typeCounter) {
                    tempType.Add((eItemType)x);
                }
            }
            if (tempType.Count > 1) {
                thisRecipe.itemType = tempType[UnityEngine.Random.Range(0, tempType.Count)];
            } else {
                thisRecipe.itemType = tempType[0];
            }

            // Weapon type calculation
            if (thisRecipe.itemType == eItemType.melee || thisRecipe.itemType == eItemType.ranged) {
                // Weapon types of the other family are zeroed, so a melee result is never a bow or
                // crossbow and a ranged result never a sword, axe, mace, spear, staff or wand.
                if (thisRecipe.itemType == eItemType.melee) {
                    weaponTypeCounter[(int)eWeaponType.bow] = 0;
                    weaponTypeCounter[(int)eWeaponType.xbow] = 0;
                } else {
                    weaponTypeCounter[(int)eWeaponType.sword] = 0;
                    weaponTypeCounter[(int)eWeaponType.axe] = 0;
                    weaponTypeCounter[(int)eWeaponType.mace] = 0;
                    weaponTypeCounter[(int)eWeaponType.spear] = 0;
                    weaponTypeCounter[(int)eWeaponType.staff] = 0;
                    weaponTypeCounter[(int)eWeaponType.wand] = 0;
                }
                // Same majority vote as for the item type, with random tie-breaking.
                typeCounter = 0;
                foreach (int i in weaponTypeCounter) {
                    if (i > typeCounter) {
                        typeCounter = i;
                    }
                }
                List<eWeaponType> tempWeaponType = new List<eWeaponType>();
                for (int x = 0; x < Enum.GetNames(typeof(eWeaponType)).Length; x++) {
                    if (weaponTypeCounter[x] == typeCounter) {
                        tempWeaponType.Add((eWeaponType)x);
                    }
                }

                thisRecipe.weaponType = tempWeaponType[0];  // tests gives UnityEngine.Random.Range(0, 0) error.
                if (tempWeaponType.Count > 1) {
                    thisRecipe.weaponType = tempWeaponType[UnityEngine.Random.Range(0, tempWeaponType.Count)];
                }

                // So, force stronger for spears, bows and xbows.
                if (thisRecipe.weaponType == eWeaponType.bow || thisRecipe.weaponType == eWeaponType.xbow || thisRecipe.weaponType == eWeaponType.spear) {
                    thisRecipe.twoHand = true;
                }

                // itemControl builds the actual item from the recipe; mLvl is passed alongside
                // qLvl.
                finalItem = itemControl.GetItem(thisRecipe.itemType, thisRecipe.quality, thisRecipe.qLvl, thisRecipe.weaponType, thisRecipe.twoHand, thisRecipe.mLvl);
            } else {
                // Non-weapons ask for any weapon type and are never two-handed.
                finalItem = itemControl.GetItem(thisRecipe.itemType, thisRecipe.quality, thisRecipe.qLvl, eWeaponType.all, false, thisRecipe.mLvl);
            }

            // New item's durability set to max.
            finalItem.durability = finalItem.maxDurability;

            // The recipe, with its refund and magic-find flag, is kept so OnGUI and the craft
            // button can read it.
            thisRecipe.item = finalItem;
            craftedItem = thisRecipe;

            return finalItem;
        } else {
            // Fewer than two inputs cannot craft, so the preview is cleared.
            craftedItem = new structRecipe();
            return null;

        }

    }
    void OnGUI() {
        if (guiActive) {
            // Depth 5 draws the window behind the drag preview, which switches to depth 4.
            GUI.depth = 5;
            GUI.skin = guiSkinIblis;
            GUI.color = Color.white;

            GUI.DrawTexture(new Rect(0, Screen.height - (5 * boxSide), 5 * boxSide, 5 * boxSide), texSlots, ScaleMode.ScaleToFit, true);
            GUI.DrawTexture(new Rect(0, 0, 5 * boxSide, 5 * boxSide), texWindow, ScaleMode.ScaleToFit, true);
            GUI.color = Color.white;

            if (craftedItem.item != null) {
                if (GUI.Button(rectFunctionCenter, texBtCraft, "button")) {

                    // Message if recipe do the trick to initiate Magic Find process.
                    bool doBossMagicFind = false;
                    // The inputs are discarded, not returned, and the refund is added while
                    // craftedItem still holds it.
                    emptyBagAndRefund();
                    // On the last arcade stage, a recipe with a magic-find input opens the gate
                    // once. sgOpen is set, so it cannot fire again.
                    if (gameControl.arcade.stageIndex == gameControl.arcade.maxStage && craftedItem.magicFind && !gameControl.arcade.sgOpen) {
                        doBossMagicFind = true;
                        gameControl.arcade.sgOpen = true;
                        InstanceFinder.Find<SwitchObjects>().EnableSwitch(true, true);
                        gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[(int)eDungeonEventSound.killCount]);
                    }

                    // The result goes into the now empty bag at the centre point, which maps to
                    // slot 7. drop2Bag recomputes CraftItem with one item and clears craftedItem,
                    // but the item argument was read before that.
                    drop2Bag(craftedItem.item, new Vector2(2.5f * boxSide, 3.5f * boxSide));
                    gameControl.SfxPlay(eUIsoundType.dismantle, eUIspeakerType.ambient);
                    // After a gate opening, the window closes the same way as clicking outside it:
                    // the crafted item goes to the player and the game is saved.
                    if (doBossMagicFind) {
                        EmptyBag(true);
                        bagItems.Clear();
                        craftedItem = new structRecipe();
                        gameControl.setGUI(eGuiMode.crafting, false);
                        gameControl.setGUI(eGuiMode.inventory, false);
                        infoControl.toggleInfo(false);

                        gameControl.SaveGame();
                    }
                    craftedItem = new structRecipe();
                }
            }
            if (craftedItem.item != null) {
                // White "You get".
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * 0.26f);
                GUI.color = new Color(0.8f, 0.8f, 0.8f);
                string output = "You get: ";
                if (craftedItem.item.quality == eItemQuality.highQ || craftedItem.item.quality == eItemQuality.normalQ || craftedItem.item.quality == eItemQuality.lowQ) {
                    output += "<color=#ffffff>";
                } else if (craftedItem.item.quality == eItemQuality.magic) {
                    output += "<color=#5190F6>";
                } else if (craftedItem.item.quality == eItemQuality.rare) {
                    output += "<color=#CEB22D>";
                }
                // n0 formats the refund with group separators and no decimals, for example 1234 as
                // "1,234" in an English culture.
                output += "{0}</color> + {1:n0} Gold";
                // A zero-size rect with the bold_center style centres the label on that point.
                GUI.Label(new Rect(2.5f * boxSide, 5.08f * boxSide, 0, 0), string.Format(output, craftedItem.item.nameID, craftedItem.goldRefund), "bold_center");
                GUI.color = Color.white;

                // Result item
                if (craftedItem.item.invBig) {
                    // A big result is drawn two slots tall, slightly higher, so both sizes sit in
                    // the same area.
                    GUI.DrawTexture(new Rect(2f * boxSide, 5.4f * boxSide, boxSide, boxSide * 2), tradeControl.texSlotTypeBigSelected[(int)craftedItem.item.quality]);
                    GUI.DrawTexture(new Rect(2f * boxSide, 5.4f * boxSide, boxSide, boxSide * 2), craftedItem.item.icon);
                } else {
                    GUI.DrawTexture(new Rect(2 * boxSide, 6 * boxSide, boxSide, boxSide), tradeControl.texSlotTypeSelected[(int)craftedItem.item.quality]);
                    GUI.DrawTexture(new Rect(2 * boxSide, 6 * boxSide, boxSide, boxSide), craftedItem.item.icon);
                }

                // Monsters lvl indicator.
                if ((int)craftedItem.item.quality < 5 && craftedItem.mLvl > craftedItem.qLvl) {
                    GUI.skin.customStyles[7].fontSize = (int)(boxSide * 0.26f);
                    // The gap between mLvl and qLvl equals the capped monster bonus, so one glyph
                    // is stacked per level, each a tenth of a slot higher and a deeper red. With a
                    // gap of 3, "|" is drawn at steps 0 and 1 and "^" at step 2; at the cap of 9
                    // the top glyph is "▲".
                    for (int i = 0; i < craftedItem.mLvl - craftedItem.qLvl; i++) {
                        GUI.color = new Color(0.5f + i / 18f, 0.0f, 0.0f, 1.0f);
                        if (i + 1 < (craftedItem.mLvl - craftedItem.qLvl)) {
                            GUI.Label(new Rect(boxSide * 3.2f, boxSide * (6.8f - (i / 10f)), 0, 0), charArrow, "bold_center");
                        } else {
                            if ((craftedItem.mLvl - craftedItem.qLvl) < 9) {
                                GUI.Label(new Rect(boxSide * 3.2f, boxSide * (6.8f - (i / 10f)), 0, 0), charArrowEnd, "bold_center");
                            } else {
                                GUI.Label(new Rect(boxSide * 3.2f, boxSide * (6.8f - (i / 10f)), 0, 0), charArrowFull, "bold_center");
                            }
                        }
                    }
                    GUI.color = Color.white;
                }


            }

            // A big item is drawn once, two slots tall, from its upper slot; its lower duplicate
            // is skipped.
            for (int i = 0; i < 15; i++) {
                if (bag[i] != null) {
                    if (bag[i].invBig) {
                        if (i < 10 && bag[i + 5] == bag[i]) {
                            // The item currently pressed gets the selected slot texture. A dragged
                            // item is already out of the bag, so it is never highlighted here.
                            if (bag[i] == mouseItem) {
                                GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), tradeControl.texSlotTypeBigSelected[(int)bag[i].quality]);
                            } else {
                                GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), tradeControl.texSlotTypeBig[(int)bag[i].quality]);
                            }
                            GUI.DrawTexture(new Rect(rectBag[i].x, rectBag[i].y, boxSide, boxSide * 2), bag[i].icon);
                        }
                    } else {
                        if (bag[i] == mouseItem) {
                            GUI.DrawTexture(rectBag[i], tradeControl.texSlotTypeSelected[(int)bag[i].quality]);
                        } else {
                            GUI.DrawTexture(rectBag[i], tradeControl.texSlotType[(int)bag[i].quality]);
                        }
                        GUI.DrawTexture(rectBag[i], bag[i].icon);
                    }
                }
            }

            if (!gameControl.gameSettings.showHints) {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.ScaleToFit, true);
            } else {
                // The pulsing brightness runs from 1/3 to 1, since sin stays within -1 to 1.
                float fade = (Mathf.Sin(Time.time * 5) + 2) / 3;
                GUI.color = new Color(fade, fade, fade, 1);
                GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.ScaleToFit, true);
            }
            GUI.color = Color.white;

            if (infoActive) {
                // The help overlay covers eight slots of width, wider than the five-slot window.
                GUI.DrawTexture(new Rect(0, 0, 8 * boxSide, Screen.height), texInfo, ScaleMode.ScaleToFit, true);
            }

            if (mouseDrag) {
                GUI.depth = 4;
                // The dragged icon grows with distance from the press point, up to half a slot, so
                // its scale runs from 1 to 1.5.
                float scaleUp = Vector2.Distance(mousePosGUI(), initMousePos);
                scaleUp = Mathf.Clamp(scaleUp, 0, boxSide * 0.5f);
                float baseSize = 1 + (scaleUp / boxSide);
                GUI.color = Color.white;
                if (mouseItem.invBig) {
                    GUI.DrawTexture(new Rect(mousePosGUI().x - (boxSide / 2), mousePosGUI().y - boxSide, boxSide * baseSize, boxSide * 2 * baseSize), mouseItem.icon);
                } else {
                    GUI.DrawTexture(new Rect(mousePosGUI().x - (boxSide / 2), mousePosGUI().y - (boxSide / 2), boxSide * baseSize, boxSide * baseSize), mouseItem.icon);
                }
            }

        }
    }

    /// <summary>
    /// EmptyBag without drop discards the inputs; only the gold refund from the current preview is
    /// given back.
    /// </summary>
    private void emptyBagAndRefund() {
        EmptyBag();
        bagItems.Clear();
        inventoryControl.gold += craftedItem.goldRefund;
    }

    private void initGUI() {
        // Screen.height is an integer, so the division truncates before widening to float: a
        // height of 1079 gives a boxSide of 134.
        boxSide = Screen.height / 8;
        rectWindow = new Rect(0, 0, 5f * boxSide, Screen.height);
        rectWinBag = new Rect(0, 2 * boxSide, 5 * boxSide, 3 * boxSide);
        rectFunctionCenter = new Rect(2f * boxSide, 0.86f * boxSide, boxSide, boxSide);
        // Make rects for bag.
        for (int y = 0; y < 3; y++) {
            for (int x = 0; x < 5; x++) {
                // Slot i sits at column i % 5 and row i / 5 + 2, which is the inverse of the index
                // formula used in Update and drop2Bag.
                rectBag[(y * 5) + x] = new Rect(x * boxSide, (y + 2) * boxSide, boxSide, boxSide);
            }
        }
    }
}
