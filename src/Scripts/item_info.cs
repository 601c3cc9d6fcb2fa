/*
 * Builds and draws the tooltip windows for an item, and can show the item the player has equipped
 * in the same body slot beside it. ShowItemInfo records where the item came from and finds the
 * equipped item for the same slot. It then sets the quality and unidentified flags and calls
 * CreateItemInfo, which turns each item into name lines, detail lines and a window rectangle.
 * While toggleInfo has enabled it, OnGUI draws those cached lines on every repaint. Start must run
 * first, because it allocates the per-window lists and arrays and finds the player, inventory and
 * game controllers that the other methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class item_info : MonoBehaviour
{
    /// <summary>
    /// Window titles indexed by windowTypeIndex; index 1 is also the fixed title of the comparison
    /// window.
    /// </summary>
    string[] windowHeader;

    /// <summary>
    /// Style data: font scales and the format templates that CreateItemInfo and OnGUI fill in.
    /// </summary>
    public ItemInfoEditor itemInfoStile;

    /// <summary>
    /// Set only by toggleInfo; while false, OnGUI draws nothing, even when item data is prepared.
    /// </summary>
    bool guiActive;

    /// <summary>
    /// Index 0 holds the shown item and index 1 the equipped item when there is a comparison. It
    /// never holds more than two, because header, details and rectWindow each have two slots.
    /// </summary>
    List<ItemClass> infoItem;
    /// <summary>
    /// Filled by checkCompareItem, but only added to infoItem when the compare argument of
    /// ShowItemInfo is true.
    /// </summary>
    ItemClass compareItem;        // Exist in the body to compare and show, can be null

    /// <summary>
    /// Layout unit in pixels, one eighth of the screen height, so every size and offset scales with
    /// resolution.
    /// </summary>
    float boxSide;
    /// <summary>
    /// Per-window group bounds, so label positions are relative to each window's top-left corner.
    /// The primary window starts 5 boxSide in from the left and is 10 boxSide narrower than the
    /// screen; the comparison window is 5 boxSide wide. On a 1920x1080 screen: boxSide 135, primary
    /// at x 675 with width 570.
    /// </summary>
    Rect[] rectWindow;
    Rect rectUnidentified;
    /// <summary>
    /// Hint texture rectangle in boxSide units; xMin is an offset from the window's horizontal
    /// centre and yMin from its top.
    /// </summary>
    public Rect posUnidentified;
    Rect rectUnidentifiedText;
    /// <summary>
    /// Only y is used, in boxSide units measured from the window top.
    /// </summary>
    public Vector2 posUnidentifiedText;
    public Texture2D texUnidentified;
    /// <summary>
    /// Left edge of the comparison window: the screen's left edge for inventory items, and the
    /// rightmost five boxSide units for other sources.
    /// </summary>
    Vector2 compareWindowOrigin;
    /// <summary>
    /// Index into windowHeader for the primary window's title.
    /// </summary>
    int windowTypeIndex;

    /// <summary>
    /// Detail text lines per window, parallel to infoItem.
    /// </summary>
    List<string>[] details;
    /// <summary>
    /// Name lines per window; an identified item's name can wrap over as many as three lines.
    /// </summary>
    List<string>[] header;

    Texture2D texWallpaper;
    public Texture2D texInfo, texInfoUnique, texCompare;
    public GUISkin guiSkinIblis;

    public Player_Control playerControl;
    GUI_Inventory inventoryControl;
    Game_Control gameControl;

    /// <summary>
    /// Set from the item source in ShowItemInfo and read by CreateItemInfo to choose which price to
    /// show.
    /// </summary>
    bool isGambler, isMerchant;

    // Item Class
    bool isUnique, isSet;
    /// <summary>
    /// ShowItemInfo sets at most one of these, matching the source of an unidentified item; OnGUI
    /// picks the hint text from them.
    /// </summary>
    bool isUnidentifiedInventory, isUnidentifiedGambler, isUnidentifiedLoot, isUnidentifiedStash;

    /// <summary>
    /// Vertical layout factors in boxSide units: where the header starts, header line spacing,
    /// where the details start, and detail line spacing.
    /// </summary>
    public float heightHeader, heightHeaderline, heightInfo, heightInfoLine;

    void Start()
    {
        // The order must match eItemFrom for stash, loot, merchant and gambler, because
        // ShowItemInfo casts those enum values directly into an index here.
        windowHeader = new string[] { "Inventory", "Equiped Item", "Stash", "Floor Loot", "Merchant", "Gambler" };

        // Initial variable
        details = new List<string>[2];
        details[0] = new List<string>();
        details[1] = new List<string>();

        header = new List<string>[2];
        header[0] = new List<string>();
        header[1] = new List<string>();

        // These controllers are read later for body slots, equipped sets, player stats, barter and
        // the hint setting.
        playerControl = InstanceFinder.Find<Player_Control>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        gameControl = InstanceFinder.Find<Game_Control>();

        // Integer division, since Screen.height is an int: 1080 gives 135, and 1085 also gives
        // 135.
        boxSide = Screen.height / 8;

        rectWindow = new Rect[2];
        rectWindow[0] = new Rect();
        rectWindow[1] = new Rect();

        infoItem = new List<ItemClass>();
    }

    void OnGUI()
    {
        // Labels and textures are drawn only during repaint, so every other event returns at once
        // and nothing here handles input.
        if (Event.current.type != EventType.Repaint)
            return;

        if (guiActive)
        {
            // Custom styles 1 and 7 are resized by index below, so this skin needs at least eight
            // custom styles, and the style names header_center and bold_center must exist in it.
            GUI.skin = guiSkinIblis;
            GUI.depth = 4;

            // One pass per prepared window: the shown item and, if present, the equipped item it
            // is compared with.
            for (int loop=0;loop<infoItem.Count;loop++)
            {
                // Window Start
                GUI.BeginGroup(rectWindow[loop]);

                // Item Info Box Wall Paper
                if (loop == 0)
                {
                    // Only the primary window's background depends on quality; comparison windows
                    // always use texCompare.
                    if (isUnique)
                        texWallpaper = texInfoUnique;
                    else
                        texWallpaper = texInfo;
                }
                else
                    texWallpaper = texCompare;

                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(0, 0,
                    rectWindow[loop].width, rectWindow[loop].height),
                    texWallpaper);

                // Font sizes scale with boxSide. Style 1 is resized again below for the name
                // lines, so this title uses the text size.
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * itemInfoStile.fontSizeText);
                // The primary title names where the item is; the comparison window's title always
                // comes from windowHeader[1].
                if (loop == 0)
                    GUI.Label(new Rect(0, 0,
                        rectWindow[loop].width, boxSide * .5f), windowHeader[windowTypeIndex], "header_center");
                else
                    GUI.Label(new Rect(0, 0,
                        rectWindow[loop].width, boxSide * .5f ), windowHeader[1], "header_center");

                // Item Info Header
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * itemInfoStile.fontSizeHeader);
                // Each label rect has zero size at the window centre, so the centred style lays
                // the text out around that point. With heightHeader 1, heightHeaderline 0.5 and
                // boxSide 135, the second name line sits at y 202.5.
                for (int loop2 = 0; loop2 < header[loop].Count; loop2++)
                    GUI.Label(new Rect(rectWindow[loop].width / 2, heightHeader * boxSide + heightHeaderline * loop2 * boxSide, 0, 0),
                        header[loop][loop2], "header_center");

                // Item Info Details
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * itemInfoStile.fontSizeText);
                // Tint applied to the detail labels that follow.
                GUI.color = new Color(.75f, .65f, .44f);
                // Details start below however many name lines the header has, so each extra
                // wrapped line pushes them down by heightHeaderline boxSide units.
                for (int loop2 = 0; loop2 < details[loop].Count; loop2++)
                    GUI.Label(new Rect(rectWindow[loop].width / 2, heightInfo * boxSide + header[loop].Count * heightHeaderline * boxSide + loop2 * boxSide * heightInfoLine , 0, 0),
                        details[loop][loop2], "bold_center");

                // Identify hint
                string identifyMsg = string.Empty;
                // Only the primary window can show a hint, and the flag that is set reflects where
                // the unidentified item is.
                if (loop == 0)
                {
                    if (isUnidentifiedGambler)
                        identifyMsg = "Item will be identified\nafter purchase";
                    else if (isUnidentifiedLoot)
                        identifyMsg = "Identify item in your\ninventory";
                    else if (isUnidentifiedStash)
                        identifyMsg = "Identify item in your\ninventory";
                    else if (isUnidentifiedInventory)
                        identifyMsg = "Identify with Skill or\nfor gold with the priest";
                }
                // The hint text is centred horizontally, posUnidentifiedText.y boxSide units below
                // the window top.
                if (!string.IsNullOrEmpty(identifyMsg))
                {
                    rectUnidentifiedText = new Rect(rectWindow[loop].width / 2, posUnidentifiedText.y * boxSide, 0, 0);
                    GUI.color = Color.gray;
                    GUI.Label(rectUnidentifiedText, identifyMsg, "bold_center");

                    // The extra hint picture appears only for unidentified inventory items, and
                    // only when the game's showHints setting is on.
                    if (loop == 0 && isUnidentifiedInventory && gameControl.gameSettings.showHints)
                    {
                        // posUnidentified is scaled by boxSide and offset from the window centre,
                        // so it keeps its place at any resolution.
                        rectUnidentified = new Rect(rectWindow[loop].width / 2 + posUnidentified.xMin * boxSide, posUnidentified.yMin * boxSide,
                            posUnidentified.width * boxSide, posUnidentified.height * boxSide);
                        GUI.color = Color.white;
                        GUI.DrawTexture(rectUnidentified, texUnidentified, ScaleMode.StretchToFill);
                    }
                }

                // Window End
                GUI.EndGroup();
            }
        }
    }

    /// <summary>
    /// Check if player is equiped the same type of item, return the equiped item if yes
    /// </summary>
    ItemClass checkCompareItem()
    {
        // Check type
        int checkSlot = -1;     //BodySlot

        // Maps the item type to a body slot. Types without a case, such as gold, keep -1 and get
        // no comparison. Rings are always compared with the ring2 slot.
        switch (infoItem[0].type)
        {
            case eItemType.amulet:
                checkSlot = (int)eInvBodyItem.amulet;
                break;

            case eItemType.helm:
                checkSlot = (int)eInvBodyItem.helm;
                break;

            case eItemType.melee:
                checkSlot = (int)eInvBodyItem.melee;
                break;

            case eItemType.ranged:
                checkSlot = (int)eInvBodyItem.ranged;
                break;

            case eItemType.relic:
                checkSlot = (int)eInvBodyItem.relic;
                break;

            case eItemType.ring:
                checkSlot = (int)eInvBodyItem.ring2;
                break;

            case eItemType.gloves:
                checkSlot = (int)eInvBodyItem.gloves;
                break;

            case eItemType.armor:
                checkSlot = (int)eInvBodyItem.armor;
                break;

            case eItemType.potion:
                checkSlot = (int)eInvBodyItem.potion;
                break;

            case eItemType.shield:
                checkSlot = (int)eInvBodyItem.shield;
                break;

            case eItemType.boots:
                checkSlot = (int)eInvBodyItem.boots;
                break;
        }
        // Only slot numbers from 0 up to ring2 are looked up. An empty slot, like an unmapped
        // type, returns null.
        if ((checkSlot >= 0) && (checkSlot <= (int)eInvBodyItem.ring2))
        {
            if (inventoryControl.body[checkSlot] != null)
                return inventoryControl.body[checkSlot];
        }

        return null;
    }


    /// <summary>
    /// Show the item info
    /// </summary>
    /// <param name="newItem"></param>
    /// <param name="itemFrom"></param>
    /// <param name="compare"></param>
    public void ShowItemInfo(ItemClass newItem, eItemFrom itemFrom, bool compare = true)
    {
        // Every item passed in is marked examined, whether or not the window is later made
        // visible.
        newItem.examined = true;

        // Init condition
        isMerchant = false;
        isGambler = false;
        // Only these two sources change which price is shown; every other source shows the sell
        // price or the unidentified price.
        if (itemFrom == eItemFrom.merchant)
            isMerchant = true;
        else if (itemFrom == eItemFrom.gambler)
            isGambler = true;

        // SET the info item
        infoItem.Clear();
        // Rebuilt on every call, so any earlier item and its comparison are dropped.
        infoItem.Add(newItem);

        // check the item need to compare
        compareItem = null;
        // An item that is already worn is not checked against its own body slot, so it never gets
        // a comparison window.
        if (itemFrom != eItemFrom.body)
            compareItem = checkCompareItem();
        // With compare false, the equipped item is still looked up but not shown, leaving one
        // window.
        if ((compareItem != null) && compare)
        {
            infoItem.Add(compareItem);
        }

        // Set unidentified
        isUnique = false;
        isSet = false;
        isUnidentifiedInventory = false;
        isUnidentifiedGambler = false;
        isUnidentifiedLoot = false;
        isUnidentifiedStash = false;

        if (newItem.quality == eItemQuality.unique)
            isUnique = true;
        else if (newItem.quality == eItemQuality.set)
            isSet = true;

        // Sources without a case, such as body or merchant, set no flag, so no hint is drawn for
        // them.
        if (!newItem.identified)
        {
            switch (itemFrom)
            {
                case eItemFrom.gambler:
                    isUnidentifiedGambler = true;
                    break;

                case eItemFrom.inventory:
                    isUnidentifiedInventory = true;
                    break;

                case eItemFrom.loot:
                    isUnidentifiedLoot = true;
                    break;

                case eItemFrom.stash:
                    isUnidentifiedStash = true;
                    break;
            }
        }

        // The source picks the window title and the side the comparison window appears on: left
        // for inventory, right for stash, loot, merchant and gambler. Body items keep the previous
        // origin, which goes unused because they have no comparison item.
        switch (itemFrom)
        {
            case eItemFrom.body:
                windowTypeIndex = 1;
                break;

            case eItemFrom.inventory:
                windowTypeIndex = 0;
                compareWindowOrigin = new Vector2(0, 0);
                break;

            case eItemFrom.stash:
            case eItemFrom.loot:
            case eItemFrom.merchant:
            case eItemFrom.gambler:
                windowTypeIndex = (int)itemFrom;
                compareWindowOrigin = new Vector2(Screen.width - 5 * boxSide, 0);
                break;
        }

        // Must come after the flags above, because the price selection in CreateItemInfo reads
        // isMerchant and isGambler.
        CreateItemInfo();
    }

    public void toggleInfo(bool toggle)
    {
        // Only switches visibility; call ShowItemInfo first so that the lists and rectangles hold
        // the item to draw.
        guiActive = toggle;
    }

    /// <summary>
    /// Create the Item Description for the Info Box
    /// </summary>
    void CreateItemInfo()
    {
        float damPoisonCompare;
        float damPoison;
        float damMin, damMax, damMinCompare, damMaxCompare;
        bool compare = false;

        // Init variable
        damPoison = 0;
        damPoisonCompare = 0;
        damMax = 0;
        damMin = 0;
        damMaxCompare = 0;
        damMinCompare = 0;


        // Up and down markers are added only when there are two windows.
        if (infoItem.Count > 1)
            compare = true;

        // checkCompare is the other window's index: 1 while building the primary window and 0 for
        // the equipped item, so each window gets arrows relative to the other.
        int checkCompare = 1;
        for (int loop = 0; loop < infoItem.Count; loop++)
        {
            if (loop == 0)
                checkCompare = 1;
            else
                checkCompare = 0;

            // ---------------- ITEM INFO HEADER ---------------- //

            header[loop].Clear();

            // Set and unique names are never wrapped. The strHeader entry at 7 minus the quality
            // value supplies the name format, so strHeader must have an entry at that index for
            // every quality used.
            if ((infoItem[loop].quality == eItemQuality.set) ||
                (infoItem[loop].quality == eItemQuality.unique))
            {
                header[loop].Add(infoItem[loop].nameID);
                header[loop][0] = String.Format(itemInfoStile.strHeader[7 - (int)infoItem[loop].quality], header[loop][0]);
            }
            else if (infoItem[loop].identified)
            {
                header[loop].Add(infoItem[loop].strPrefix + " " + infoItem[loop].nameID + " " + infoItem[loop].strSuffix);
                if (header[loop][0].Length > 13)
                {
                    header[loop][0] = infoItem[loop].strPrefix + " " + infoItem[loop].nameID;
                    if (header[loop][0].Length > 13)
                    {
                        header[loop][0] = infoItem[loop].strPrefix;
                        header[loop].Add(infoItem[loop].nameID + " "
                            + infoItem[loop].strSuffix);
                        if (header[loop][1].Length > 13)
                        {
                            header[loop][1] = infoItem[loop].nameID;
                            header[loop].Add(infoItem[loop].strSuffix);
                        }
                    }
                    else
                        header[loop].Add(infoItem[loop].strSuffix);
                }

                // Each wrapped line gets the quality format separately.
                for (int loop2 = 0; loop2 < header[loop].Count; loop2++)
                    header[loop][loop2] = String.Format(itemInfoStile.strHeader[7 - (int)infoItem[loop].quality], header[loop][loop2]);
            }
            else
            {
                // Unidentified items show only the base name, without prefix or suffix.
                header[loop].Add(infoItem[loop].nameID);
                header[loop][0] = String.Format(itemInfoStile.strHeader[7 - (int)infoItem[loop].quality], header[loop][0]);
            }


            // ---------------- ITEM INFO DETAILS ---------------- //

            details[loop].Clear();

            // GOLD
            if (infoItem[loop].type == eItemType.gold)
                details[loop].Add(String.Format(itemInfoStile.strGold, infoItem[loop].priceSell));
            else
            {
                // A line holding only a newline opens the details. The next line shows the weapon
                // kind for weapons, or the item type otherwise, with its first letter capitalised.
                details[loop].Add("\n");

                // ITEM INFO TYPE
                if ((infoItem[loop].type == eItemType.melee) || (infoItem[loop].type == eItemType.ranged))
                    details[loop].Add(String.Format("({0})", char.ToUpper(infoItem[loop].wType.ToString()[0])
                        + infoItem[loop].wType.ToString().Substring(1)));
                else
                    details[loop].Add(String.Format("({0})", char.ToUpper(infoItem[loop].type.ToString()[0])
                        + infoItem[loop].type.ToString().Substring(1)));

                // ---------------- ITEM INFO PRICE ---------------- //
                if (infoItem[loop].priceSell > 0)
                {
                    // Reached only when the sell price is positive; other items show the quest
                    // item text instead. The price is chosen by context: merchant buy price,
                    // gambler price for unidentified gambler stock, sell price for identified
                    // items, and the unidentified price otherwise. Unless the item was resold,
                    // barter scales it, so 100 at barter 0.8 becomes 80 after truncation.
                    int value = 0;
                    if (isMerchant)
                    {
                        value = infoItem[loop].priceBuy;
                    }
                    else if (isGambler && !infoItem[loop].identified)
                    {
                        value = infoItem[loop].priceGambler;
                    }
                    else if (infoItem[loop].identified)
                    {
                        value = infoItem[loop].priceSell;
                    }
                    else
                    {
                        value = infoItem[loop].priceUnidentified;
                    }

                    // Barter
                    if (!infoItem[loop].resold)
                        value = (int)(value * playerControl.barter);

                    details[loop].Add(String.Format(itemInfoStile.strSellValue, value));
                }
                else
                    details[loop].Add(itemInfoStile.infoQuestItem);

                // ---------------- ITEM INFO DETAILS (type properties) ---------------- //

                if (!infoItem[loop].identified)
                    details[loop].Add("<color=#e96d50ff>" + itemInfoStile.infoUnIdentified +"</color>");
                else if ((infoItem[loop].type == eItemType.melee) || (infoItem[loop].type == eItemType.ranged))      // Weapon
                {
                    // Base Damage
                    damMin = infoItem[loop].damMin + infoItem[loop].fireDamage + infoItem[loop].iceDamage;
                    // Fire and ice damage are added to both ends of the range; poison damage is
                    // divided by 6 and added to the per-second figures instead.
                    damMax = infoItem[loop].damMax + infoItem[loop].fireDamage + infoItem[loop].iceDamage;
                    damPoison = infoItem[loop].poisonDamage / 6f;
                    // The compared totals are built the same way from the other window's item.
                    if (compare)
                    {
                        damMinCompare = infoItem[checkCompare].damMin + infoItem[checkCompare].fireDamage + infoItem[checkCompare].iceDamage;
                        damMaxCompare = infoItem[checkCompare].damMax + infoItem[checkCompare].fireDamage + infoItem[checkCompare].iceDamage;
                        damPoisonCompare = infoItem[checkCompare].poisonDamage / 6f;
                    }

                    // Damage Type Index
                    int type = 0;
                    // Chooses the damage text variant: 0 with no elemental damage, 1 when fire
                    // exceeds both poison/6 and ice, 2 when poison/6 exceeds both, and 3
                    // otherwise, which covers ice leading and ties. Fire 5, poison 12 and ice 0
                    // give poison/6 = 2, so the variant is 1.
                    if (infoItem[loop].fireDamage == 0 && infoItem[loop].poisonDamage == 0 && infoItem[loop].iceDamage == 0)
                        type = 0;
                    else if (infoItem[loop].fireDamage > infoItem[loop].poisonDamage / 6 && infoItem[loop].fireDamage > infoItem[loop].iceDamage)
                        type = 1;
                    else if (infoItem[loop].poisonDamage / 6 > infoItem[loop].fireDamage && infoItem[loop].poisonDamage / 6 > infoItem[loop].iceDamage)
                        type = 2;
                    else
                        type = 3;

                    // Damage Per Second
                    details[loop].Add(String.Format(itemInfoStile.strDpS,
                        ((damMin / infoItem[loop].attSpeed) + damPoison),
                        ((damMax / infoItem[loop].attSpeed) + damPoison)));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        // The arrow compares average damage divided by attSpeed, plus poison. With
                        // damage 4 to 8, attSpeed 0.5 and poison 12, the shown range is 10 to 18
                        // and the compared value is 14. Equal values add no arrow.
                        if ((((damMin + damMax) / 2) / infoItem[loop].attSpeed) + damPoison > (((damMinCompare + damMaxCompare) / 2) / infoItem[checkCompare].attSpeed) + damPoisonCompare)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if ((((damMin + damMax) / 2) / infoItem[loop].attSpeed) + damPoison < (((damMinCompare + damMaxCompare) / 2) / infoItem[checkCompare].attSpeed) + damPoisonCompare)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }

                    // Damage
                    if (infoItem[loop].type == eItemType.melee)
                    {
                        // Two-handed melee weapons use the strTwoHand variants and ranged weapons
                        // use strRanged; type picks the element variant within each array.
                        if (!infoItem[loop].twoHand)
                            details[loop].Add(String.Format(itemInfoStile.strOneHand[type], damMin, damMax));
                        else
                            details[loop].Add(String.Format(itemInfoStile.strTwoHand[type], damMin, damMax));
                    }
                    else
                        details[loop].Add(String.Format(itemInfoStile.strRanged[type], damMin, damMax));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        // Damage arrows compare only the midpoint of each range and ignore attack
                        // speed.
                        if ((damMin + damMax) / 2 > (damMinCompare + damMaxCompare) / 2)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if ((damMin + damMax) / 2 < (damMinCompare + damMaxCompare) / 2)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }

                    // Attack Per Second
                    details[loop].Add(String.Format(itemInfoStile.strApS, 1 / infoItem[loop].attSpeed));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        // Attacks per second are shown as the reciprocal of attSpeed, so 0.5 gives
                        // 2, and the higher rate gets the up arrow.
                        if (1 / infoItem[loop].attSpeed > 1 / infoItem[checkCompare].attSpeed)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if (1 / infoItem[loop].attSpeed < 1 / infoItem[checkCompare].attSpeed)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }
                }
                else if ((infoItem[loop].type == eItemType.armor) || (infoItem[loop].type == eItemType.helm) ||
                    (infoItem[loop].type == eItemType.shield) || (infoItem[loop].type == eItemType.gloves) ||
                    (infoItem[loop].type == eItemType.boots)) // Defensive
                {
                    // Defense
                    details[loop].Add(String.Format(itemInfoStile.strDefense, infoItem[loop].defense));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        // Higher defense earns the up arrow.
                        if (infoItem[loop].defense > infoItem[checkCompare].defense)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if (infoItem[loop].defense < infoItem[checkCompare].defense)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }

                    // Shield properties
                    if (infoItem[loop].type == eItemType.shield)
                    {
                        // Block chance
                        details[loop].Add(String.Format(itemInfoStile.strBlockChance, infoItem[loop].blockChance));
                        // Comparing
                        if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                        {
                            // Higher block chance earns the up arrow.
                            if (infoItem[loop].blockChance > infoItem[checkCompare].blockChance)
                                details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                            else if (infoItem[loop].blockChance < infoItem[checkCompare].blockChance)
                                details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                        }

                        // Block Recover Speed
                        details[loop].Add(String.Format(itemInfoStile.strBlockRate, infoItem[loop].blockRate));
                        // Comparing
                        if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                        {
                            // Reversed here: a smaller blockRate earns the up arrow.
                            if (infoItem[loop].blockRate < infoItem[checkCompare].blockRate)
                                details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                            else if (infoItem[loop].blockRate > infoItem[checkCompare].blockRate)
                                details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                        }
                    }
                }
                else if (infoItem[loop].type == eItemType.potion)
                {
                    // Potion stat
                    details[loop].Add(String.Format(itemInfoStile.strPotionCapacity, infoItem[loop].potionLifeMax));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        // Potion capacity, pull size and refill each earn an up arrow when larger
                        // than the compared potion's.
                        if (infoItem[loop].potionLifeMax > infoItem[checkCompare].potionLifeMax)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if (infoItem[loop].potionLifeMax < infoItem[checkCompare].potionLifeMax)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }

                    details[loop].Add(String.Format(itemInfoStile.strPotionPullSize, infoItem[loop].potionPullSize));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        if (infoItem[loop].potionPullSize > infoItem[checkCompare].potionPullSize)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if (infoItem[loop].potionPullSize < infoItem[checkCompare].potionPullSize)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }

                    details[loop].Add(String.Format(itemInfoStile.strPotionRefill, infoItem[loop].potionLifeReg));
                    // Comparing
                    if ((compare) && (infoItem[loop].type == infoItem[checkCompare].type))  // check player equiped item is the same type of weapon
                    {
                        if (infoItem[loop].potionLifeReg > infoItem[checkCompare].potionLifeReg)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=green>▲</color>";
                        else if (infoItem[loop].potionLifeReg < infoItem[checkCompare].potionLifeReg)
                            details[loop][details[loop].Count - 1] = details[loop][details[loop].Count - 1] + " " + "<color=red>▼</color>";
                    }
                }

                // Durability, requirements, properties and set data appear only once the item is
                // identified.
                if (infoItem[loop].identified)
                {
                    // Durability
                    if (infoItem[loop].maxDurability > 0)
                        details[loop].Add(String.Format(itemInfoStile.infoDurability,
                            infoItem[loop].durability, infoItem[loop].maxDurability));

                    // Requirement
                    string tmpStr = itemInfoStile.infoRequiredHeader;
                    // Requirements are gathered into one line after infoRequiredHeader.
                    // strRequired[1] formats a value the player does not meet and strRequired[0]
                    // one they do. Requirement type labels 0, 1, 2 and 4 are used for strength,
                    // dexterity, vitality and level.
                    if (infoItem[loop].reqStrength > 0)
                    {
                        tmpStr = tmpStr + " " + itemInfoStile.infoRequirementType[0];
                        if (playerControl.str < infoItem[loop].reqStrength)
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[1], infoItem[loop].reqStrength);
                        else
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[0], infoItem[loop].reqStrength);
                    }
                    if (infoItem[loop].reqDexterity > 0)
                    {
                        tmpStr = tmpStr + " " + itemInfoStile.infoRequirementType[1];
                        if (playerControl.dex < infoItem[loop].reqDexterity)
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[1], infoItem[loop].reqDexterity);
                        else
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[0], infoItem[loop].reqDexterity);
                    }
                    if (infoItem[loop].reqVitality > 0)
                    {
                        tmpStr = tmpStr + " " + itemInfoStile.infoRequirementType[2];
                        if (playerControl.vit < infoItem[loop].reqVitality)
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[1], infoItem[loop].reqVitality);
                        else
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[0], infoItem[loop].reqVitality);
                    }
                    if (infoItem[loop].reqLevel > 0)
                    {
                        tmpStr = tmpStr + " " + itemInfoStile.infoRequirementType[4];
                        if (playerControl.lvl < infoItem[loop].reqLevel)
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[1], infoItem[loop].reqLevel);
                        else
                            tmpStr = tmpStr + " " + String.Format(itemInfoStile.strRequired[0], infoItem[loop].reqLevel);
                    }
                    // If nothing was appended, the string still equals the header and the line is
                    // left out.
                    if (tmpStr != itemInfoStile.infoRequiredHeader)
                        details[loop].Add(tmpStr);

                    // Item Properties
                    if ((infoItem[loop].property != null) && (infoItem[loop].property.Count > 0))
                    {
                        for (int loop2 = 0; loop2 < infoItem[loop].property.Count; loop2++)
                        {
                            // element color coding
                            string baseInfo;
                            // Only the first component of an onItem property chooses fire, poison
                            // or ice styling; everything else uses strComponents[0].
                            if ((infoItem[loop].property[loop2].execMode == eExecMode.onItem) && (infoItem[loop].property[loop2].itemComponent[0] == eItemCompType.Item_damFire))
                                baseInfo = String.Format(itemInfoStile.strComponents[1], infoItem[loop].property[loop2].description);
                            else if ((infoItem[loop].property[loop2].execMode == eExecMode.onItem) && (infoItem[loop].property[loop2].itemComponent[0] == eItemCompType.Item_DamPoison))
                                baseInfo = String.Format(itemInfoStile.strComponents[2], infoItem[loop].property[loop2].description);
                            else if ((infoItem[loop].property[loop2].execMode == eExecMode.onItem) && (infoItem[loop].property[loop2].itemComponent[0] == eItemCompType.Item_damIce))
                                baseInfo = String.Format(itemInfoStile.strComponents[3], infoItem[loop].property[loop2].description);
                            else
                                baseInfo = String.Format(itemInfoStile.strComponents[0], infoItem[loop].property[loop2].description);

                            // Formats twice: the template receives the description, and then a {0}
                            // inside the description receives the property value.
                            details[loop].Add(String.Format(baseInfo, infoItem[loop].property[loop2].value));
                        }
                    }

                    // Item Set
                    if (infoItem[loop].setData != null)
                    {
                        // Looks up the equipped-set entry for this item's set; if there is none, a
                        // Set Error line is shown and logged instead of the set details.
                        GUI_Inventory.structEquipedSets equipedSetTemp;
                        equipedSetTemp = new GUI_Inventory.structEquipedSets();
                        bool setIsFound = false;
                        // Search for equiped set
                        foreach (GUI_Inventory.structEquipedSets setSearch in inventoryControl.equipedSets)
                        {
                            if (setSearch.set == infoItem[loop].setData)
                            {
                                equipedSetTemp = setSearch;
                                setIsFound = true;
                                break;
                            }
                        }

                        if (!setIsFound)
                        {
                            details[loop].Add(string.Empty);
                            details[loop].Add("<color=#cc9900ff>" + "Set Error" + "</color>");
                            Debug.Log("Cannot find SetData for " + infoItem[loop].nameID + "(" + infoItem[loop].setData.setName + ")");
                        }
                        else
                        {
                            // boostCount is how many items of the set are worn. Bonuses appear
                            // only from two worn items upward, listing bonusProp entries 0 to
                            // boostCount - 1, so three worn lists entries 0 to 2 and bonusProp
                            // needs at least boostCount entries. When every set item is worn, the
                            // final bonusProp entry is added as well.
                            int boostCount = equipedSetTemp.setItemID.Count;

                            // Bonus actived
                            string baseInfo = string.Empty;
                            if (boostCount > 1)
                            {
                                for (int loop2 = 0; loop2 < boostCount; loop2++)
                                {
                                    baseInfo = String.Format(itemInfoStile.strComponents[4], equipedSetTemp.set.bonusProp[loop2].property.description);
                                    details[loop].Add(String.Format(baseInfo, equipedSetTemp.set.bonusProp[loop2].value));
                                }
                                // Last bonus
                                if (boostCount == equipedSetTemp.set.items.Count)
                                {
                                    baseInfo = String.Format(itemInfoStile.strComponents[4], equipedSetTemp.set.bonusProp[equipedSetTemp.set.bonusProp.Count - 1].property.description);
                                    details[loop].Add(String.Format(baseInfo, equipedSetTemp.set.bonusProp[equipedSetTemp.set.bonusProp.Count - 1].value));
                                }

                            }

                            // Items in set
                            // Header
                            details[loop].Add(string.Empty);
                            // After a blank line come the set name and then each member, styled
                            // with strComponents[6] if worn and strComponents[5] if not.
                            details[loop].Add(String.Format(itemInfoStile.strComponents[4], "• " + infoItem[loop].setData.setName + " •"));

                            foreach (SetItemClass.strItems itemInSet in infoItem[loop].setData.items)
                            {
                                if (equipedSetTemp.setItemID.Contains(itemInSet.itemID))
                                    details[loop].Add(String.Format(itemInfoStile.strComponents[6], itemInSet.itemName));
                                else
                                    details[loop].Add(String.Format(itemInfoStile.strComponents[5], itemInSet.itemName));
                            }
                        }

                    }
                    
                }
            }

            // ---------------- Setting the position and size for item info window ---------------- //

            // Current item info = primary window
            if (loop == 0)
                rectWindow[loop] = new Rect(5 * boxSide, 0, Screen.width - 10 * boxSide, Screen.height);
            // Compare to item info
            else
                rectWindow[loop] = new Rect(compareWindowOrigin.x, compareWindowOrigin.y, 5 * boxSide, Screen.height);
        }
    }
}
