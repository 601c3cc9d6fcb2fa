/*
 * Affix definition asset: a prefix flag, level bounds and spawn frequency, two groups, property
 * arrays with min and max values, and item, weapon, hand and weight filters. Two static comparers
 * sort affix lists.
 */
using UnityEngine;

public class AffixClass : ScriptableObject {
    public bool prefix;
    public string nameID;
    [Header("Base Specs")]
    public int lvl;        //-> Damage,Defense = fixed  /  like PropertyClass
    public int maxLvl;    //-> Damage + 10%,  Defense + 3% ...
    public int reqLvl;    //-> Plr.Level must be minimum
    public int frequency;  //-> spawn Probability from 0 to 100%
    public eAffixGroup group;
    public eAffixGroup group2;
    [Header("Properties")]
    public PropertyClass[] prop;
    public int[] min, max;
    [Header("Items included")]
    public eItemType[] incItem;
    [Header("Items excluded")]
    public eWeaponType[] excWeapon;
    [Header("HandType excluded")]
    public eHandType excHandType;
    [Header("WeightClass included")]
    public eWeightClass incWeightClass;
    

    /// <summary>
    /// Sorts ascending by lvl, for use with List.Sort.
    /// </summary>
    public static int CompareAffixLvl(AffixClass a, AffixClass b) {
        return a.lvl.CompareTo(b.lvl);
    }

    /// <summary>
    /// The arguments are swapped, so sorting is descending: frequencies 10, 50, 30 sort to 50, 30,
    /// 10.
    /// </summary>
    public static int CompareAffixFrequency(AffixClass a, AffixClass b) {
        return b.frequency.CompareTo(a.frequency);
    }
}
