using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using System;

/// <summary>
/// Runtime item record with no constructor. Its lists and arrays stay null until something fills
/// them.
/// </summary>
public class ItemClass
{
    public string nameID;                                          // Name ID of basic Item (saving)
    public string strPrefix;
    public string strSuffix;

    // For Vanity System
    public int armorSlot;                                       // _ArmorSlots.Index for Vanity System to display equiped items as character customization

    // Looks if item is dropped on the earth
    public GameObject modelBody;
    public string modelBodyPath;
    public GameObject modelDrop;
    public string modelDropPath;

    // Look in inventory
    public Texture2D icon;
    public string iconTexturePath;
    public float iconSize;                                      //size of the item
    public bool invBig;                                         //bool if item needs a 2x1 or 1x2 space in inventory

    public bool fromMerchant;
    public bool identified;
    public bool examined;
    public int priceSell;                                       // Real Item Prize when selling item
    public int priceBuy;                                        // Real Item Prize when buying item
    public int priceUnidentified;                               // Vendor Value of unidentified Item
    public int priceGambler;                                    // Vendor Values
    public bool resold;

    public float durability;                                    // Abstract value to describe how good this item is
    public int maxDurability;                                   // Item is broken when value goes to zero
    public int qLvl;                                            // The quardlevel of the item

    // Basic informations about this item
    public eItemType type;                                      // Main-Item type
    public eItemQuality quality;
    public eWeightClass weight;

    public SetItemClass setData;
    public string setDataPath;
    public string setItemID;

    // Basic Stats informations for attributes and item quality
    public int reqStrength;
    public int reqDexterity;
    public int reqVitality;
    public int reqLevel;

    // Defensive Item informations
    // Includes defense and blockChance of shields
    public int defense;
    public int blockChance;
    public float blockRate;

	// Weapon informations
	// includes Weapon type, Weapon damage, 2 hander and attack speed of a weapon
    public float damMin;
    public float damMax;
    public eWeaponType wType;
    public bool twoHand;
    public float attSpeed;
    public float attackRange;
	
	// Bonus damage from Stats
    public float strDamBonus;
    public float dexDamBonus;

    // Elemental damages
    public float fireDamage;
    public float iceDamage;
    public float poisonDamage;
    public float bleedChance;

    // Potion informations
    // Includes potion max and the reg per potion kill
    public float potionLifeMax;
    public float potionLife;
    public float potionLifeReg;
    public float potionPullSize;

    // Random component informations for mofications
    public List<ItemComponent> component;
    public List<PropertyClassNew> property;

    // Displays the item
    public override string ToString()
    {
		return String.Format("[ItemClass] NameID:" + nameID + " Type:" + type.ToString());
    }

    public AudioClip sfxDrop;
    public string dropSoundPath;

    public AudioClip[] sfxBlock;            // Block item

    public AudioClip[] sfxImpact;           // Armor impact

    public AudioClip[] sfxAttack;           // Weapon effect

    // Compare Functions for the big sorting algorythm
    public static int CompareLvl(ItemClass a, ItemClass b)
    {
        // These comparers are meant for List.Sort. Enums compare by their numeric value, so the
        // order follows the enum values, not the names. List.Sort is unstable, so items that tie
        // on the key may swap places.
        return a.qLvl.CompareTo(b.qLvl);
    }
    public static int CompareType(ItemClass a, ItemClass b)
    {
        return a.type.CompareTo(b.type);
    }
    public static int CompareWeapon(ItemClass a, ItemClass b)
    {
        return a.wType.CompareTo(b.wType);
    }
    public static int CompareQuality(ItemClass a, ItemClass b)
    {
        return a.quality.CompareTo(b.quality);
    }
    /// <summary>
    /// Keys in order: type, weapon type, qLvl, reqLevel, quality. Each key is only checked when all
    /// earlier keys tie. Two items that return 0 here can still differ in price or name.
    /// </summary>
    public static int CompareAll(ItemClass a, ItemClass b)
    {
        int ret = a.type.CompareTo(b.type);
        if (ret == 0)
        {
            ret = a.wType.CompareTo(b.wType);
            if (ret == 0)
            {
                ret = a.qLvl.CompareTo(b.qLvl);
                if (ret == 0)
                {
                    ret = a.reqLevel.CompareTo(b.reqLevel);
                    if (ret == 0)
                    {
                        ret = a.quality.CompareTo(b.quality);
                    }
                }
            }
        }
        return ret;
    }
    public static int ComparePrizeSell(ItemClass a, ItemClass b)
    {
        int ret = a.type.CompareTo(b.type);     // sells weaps potions first
        if (ret == 0)
        {
            ret = a.wType.CompareTo(b.wType);   // then description
            if (ret == 0)
            {
                // The arguments are swapped, so within one type and weapon type the dearest item
                // comes first, e.g. 300 before 120.
                ret = b.priceSell.CompareTo(a.priceSell);      // then maxprize so the potions get value
            }
        }
        return ret;
    }
    public static int ComparePrizeBuy(ItemClass a, ItemClass b)
    {
        int ret = a.type.CompareTo(b.type);
        if (ret == 0)
        {
            ret = a.wType.CompareTo(b.wType);
            if (ret == 0)
            {
                // Unlike the sell order, buy prices ascend, so the cheapest item comes first.
                ret = a.priceBuy.CompareTo(b.priceBuy);
            }
        }
        return ret;
    }
}
[Serializable]
public class ItemComponent
{
    // This vars contain valuse and types of propertys
    public eItemCompType type;
    public int value;
    /// <summary>
    /// value defaults to 0, so a component built from a type alone carries no amount.
    /// </summary>
    public ItemComponent(eItemCompType componentType, int componentValue = 0)
    {
        type = componentType;
        value = componentValue;
    }
}

/// <summary>
/// Asset with the tooltip colours and texts. Most stats have an info* field and a matching str*
/// field.
/// </summary>
public class ItemInfoEditor : ScriptableObject
{
    public Color[] colHeader;
    public Color colMain;
    public Color colDPS;
    public Color colFire;
    public Color colIce;
    public Color colPoison;
    public Color colRequirements;
    public Color colComponent;
    public Color colSetProp;
    public Color colSetItem;
    public Color colSetItemEquiped;

    public string infoSelectedItem;
    public string infoCompareItem;

    public float fontSizeHeader;
    public float fontSizeText;

    // Stats as strings
    public string infoHeader;                  // Generated Headline
    public string[] strHeader;
    public string infoGold;                    // Item value
    public string strGold;
    public string infoSellValue;               // Sell Item value
    public string strSellValue;

    public string infoQuestItem;
    public string infoUnIdentified;

    public string infoApS;                     // Attack per Second
    public string strApS;
    public string infoDpS;                     // Damage per Second
    public string strDpS;

    public string infoOneHand;                 // Melee weapon info
    public string[] strOneHand;                
    public string infoTwoHand;                  // Two-Handed-Weapon info
    public string[] strTwoHand;
    public string infoRanged;                   // Range weapon info
    public string[] strRanged;
    public string infoDefense;                 // Block/armor info
    public string strDefense;                   
    public string infoBlockChance;
    public string strBlockChance;
    public string infoBlockRate;
    public string strBlockRate;

    public string infoPotionCapacity;          // Potion
    public string strPotionCapacity;
    public string infoPotionPullSize;
    public string strPotionPullSize;
    public string infoPotionRefill;
    public string strPotionRefill;

    public string infoDurability;               // Gear info
    public string infoIndestructible;

    public string infoRequiredHeader;          //  Requirements
    public string infoRequired;
    public string[] strRequired;
    public string[] infoRequirementType;
    
    public string infoComponents;               // Components
    public string[] strComponents;
}

public class LootClass
{
    // This class contains items wich are dropped on the floor
    public ItemClass Item;
    public Vector3 pos;
    public GameObject body;
    public bool virgin;
}

public class MerchantEditor : ScriptableObject
{
    public string nameID;
    public eMerchantType type;
    public int itemLvlBonus;

    /// <summary>
    /// Each entry pairs a loot type with a pick count.
    /// </summary>
    [Serializable]
    public struct strTCMerchant
    {
        public eLootType type;
        public int picks;
    }
    public strTCMerchant[] TC;
}

/// <summary>
/// Asset describing an item set: its member items by ID and the bonus properties the set grants.
/// </summary>
public class SetItemClass : ScriptableObject
{
    public string setID;
    public string setName;

    [Serializable]
    public struct strItems
    {
        public string itemID;
        public string itemName;
    }
    public List<strItems> items;

    [Serializable]
    public struct strProp
    {
        /// <summary>
        /// value is stored beside the PropertyClass asset and is separate from that asset's own
        /// value field.
        /// </summary>
        public PropertyClass property;
        public int value;
    }
    public List<strProp> bonusProp;
}
