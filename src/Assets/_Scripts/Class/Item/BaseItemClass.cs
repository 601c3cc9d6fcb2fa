/*
 * Item template asset for one base item. It holds visuals (each as a direct asset reference plus a
 * string path), trading and base specs, requirements, armour and weapon specs, elemental damage,
 * potion values, set/unique data and the drop sound. CompareItemQlvl lets lists of these templates
 * be sorted by quality level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseItemClass : ScriptableObject
{
    [Serializable]
    public struct strProp {                   //Custom ItemClass specific:
        public PropertyClass property;    //-> PropName, IntValue, FloatValue
        public int value;
    }

    public int armorSlot;
    [Header("Visuals")]
    public string nameID = "Item";
    /// <summary>
    /// Each asset reference below has a matching path string in a separate field, and nothing here
    /// keeps the two in sync.
    /// </summary>
    public GameObject modelBody;
    public string modelBodyPath;
    public GameObject modelDrop;
    public string modelDropPath;
    public Texture2D icon;
    public string iconTexturePath;
    /// <summary>
    /// These defaults apply to a newly created asset: nameID "Item" and iconSize 1.
    /// </summary>
    public float iconSize = 1.0f;

    public bool invBig; 

    [Header("Trading")]
    public int goldValue;           //read only
    public int maxDurability;       //pick 1 set,2 unique

    [Header("Base Specs")]
    public int qLvl;                //pick 1 set,2 unique
    public eItemType type;          //pick 1 set,2 unique
    public eWeightClass weight;    //pick 1

    [Header("Requirements")]
    public int reqStrength;
    public int reqDexterity;
    public int reqVitality;
    public int reqLevel;

    [Header("Armory Specs")]
    public int minDefense;
    public int maxDefense;
    public int blockChance;
    public float blockRate;

    [Header("Weapon Specs")]
    public eWeaponType wType;
    public bool twoHand;
    public float minDamage;         //pick 1
    public float maxDamage;         //pick 1
    public float attSpeed;
    public float attackRange;

    public float strDamBonus;
    public float dexDamBonus;

    public float fireDamage;
    public float iceDamage;
    public float poisonDamage;
    public float bleedChance;

    [Header("Poition Specs")]
    public float potionLifeMax;		//LifeTotal added
    public float potionLifeReg;		//LifeRegen added
    public float potionPullSize;	//EXP added

    [Header("Unique/Set")]
    public bool isSet;
    public SetItemClass setData;      //pick 1
    public string setDataPath;
    public string setItemID;
    public bool isUnique;
    public List<strProp> tempProp;    //->  Temp Solution for avoiding Scriptable Object override when inspector-sercialized "PropertyClass"

    [Header("Audio Files")]
    public AudioClip sfxDrop;
    public string dropSoundPath;

    //Altered List --------------------------------
    public static int CompareItemQlvl(BaseItemClass a, BaseItemClass b) {
        return a.qLvl.CompareTo(b.qLvl);
    }
}
