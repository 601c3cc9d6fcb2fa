/*
 * Player tuning asset with no behaviour of its own. It holds soul point costs and caps, per-level
 * experience with a curve, starting level and attributes, life and regeneration values, attack,
 * defense, crit and splinter tuning, movement speeds and pathfinding depth, misc cooldowns,
 * resistances, tier bonuses, target weights and audio clips. The Header attributes only group the
 * fields in the Unity Inspector.
 */
using UnityEngine;

public class BasePlayerStats : ScriptableObject {

    [Header("SoulPoints")]
    public float[] soulPoints;              //-> Cost of Actions
    /// <summary>
    /// Each per-level array is paired with an AnimationCurve, and nothing in this asset ties an
    /// array's length to maxLevel.
    /// </summary>
    public AnimationCurve soulPointsCurve;
    public int startCap;                    //-> SpiritPool at lvl 1
    public int maxCap;                      //-> 100% Cap
    public float maxCost;                   //-> Criteria
    public int soulPointsPerCost;           //-> Criteria
    public int soulPointsPerKill;           //-> Criteria
    //---------------------------------------
    [Header("Initial Player Stats")]
    public int maxLevel;
    /// <summary>
    /// Uses long rather than int, so experience totals above int.MaxValue (about 2.1 billion) still
    /// fit.
    /// </summary>
    public long[] experience;
    public AnimationCurve experienceCurve;
    /// <summary>
    /// Four separate int fields declared on one line: starting level, strength, dexterity and
    /// vitality.
    /// </summary>
    public int lvl, str, dex, vit;
    //---------------------------------------
    [Header("Life")]
    public float life;
    public float lifeReg;
    public float lifeRegMax;
    public float lifePerLevel;
    public float lifePerVit;
    public float lifeRegInterval;
    public float dotInterval;
    public float autoRefillPotion;
    //---------------------------------------
    [Header("Attack/Defense")]
    public float blockChanceMax;
    public float agroRange;
    public float dexBonAttRating;
    public float dexBonDefRating;
    public float attackRating;

    /// <summary>
    /// The three attack speed fields share one unit, as the sample values in their comments show.
    /// </summary>
    public float attackSpeedFist;           //-> 0.75
    public float attackSpeedMeleeMax;       //-> 0.45
    public float attackSpeedRangedMax;      //-> 0.30

    public float attackRangeFist;

    public float hitRecoveryDuration;       //-> stopped un-interrupt-able animation
    public float hitRecoveryDelay;          //-> calmdown time

    public float chanceToCritMelee;
    public float chanceToCritMeleeMax;
    public float chanceToCritRanged;
    public float chanceToCritRangedMax;
    public float critDamageMelee;
    public float critDamageRanged;
    public float splinterRange;
    public float splinterChanceMax;
    public float splinterCount;
    public float splinterDamage;
    public float infectionRange;
    public float bleedingStrength;
    public float bleedingDuration;
    public float wildBlowDamageInterval;

    public float stunChanceMax;
    public float knockBackChanceMax;
    //---------------------------------------
    [Header("Movement")]
    public float walkSpeed;
    public float walkSpeedMax;
    public float walkSpeedMin;
    public float rushSpeed;
    public int AStarDepth;      //-> for pathfinding
    //---------------------------------------
    [Header("Misc")]
    public int skillPointPerLevel;          //-> skill
    public int statPointPerLevel;           //-> Str, Dex, Vit
    public float cooldownIdentify;          //-> scroll usage
    public float cooldownIdentifyMin;       //-> per Tier
    public float cooldownSkillMax;          //-> all class skills...
    //---------------------------------------
    [Header("Resistances")]
    public float resistFire;         //-> Base Resist
    public float resistFireMax;      //-> Max Resist
    public float resistPoison;       //-> Base Resist
    public float resistPoisonMax;    //-> Max Resist
    public float resistIce;          //-> Base Resist
    public float resistIceMax;       //-> Max Resist
    /// <summary>
    /// One entry per higher difficulty according to its comment; the array length is not checked
    /// here.
    /// </summary>
    public float[] resistMalusOnDiff; //-> Nightmare, Hell
    //---------------------------------------
    [Header("Tier Boni")]
    public float lifePerWarriorTier;
    public float lifeRegPerWarriorTier;
    public float lifePerHunterTier;
    public float lifePerExorcistTier;
    public float damMeleePerWarriorTier;
    public float damRangedPerHunterTier;
    public float attackSpeedSpearPerHunterTier;
    public float attackSpeed2handPerWarriorTier;
    public float defenseRatingPerWarriorTier;
    public float walkspeedPerHunterTier;
    public float cooldownPortalPerExorcistTier;
    public float cooldownIdentifyPerExorcistTier;
    public float findMagicPerExorcistTier;
    //---------------------------------------
    [Header("TargetWeight")]
    public float[] targetWeightDirection;
    public float[] targetWeightDistance;
    //---------------------------------------
    [System.Serializable]
    public struct SoundClip {
        public ePlayerSoundType soundType;
        public ePlayerSpeakerType speakerType;
        public AudioClip[] clip;
    }

    /// <summary>
    /// Nothing here enforces one entry per sound type and speaker combination.
    /// </summary>
    public SoundClip[] soundClip;

    //---------------------------------------
    public AudioClip[] sfxUnarmedWeapon;
    public AudioClip[] sfxUnarmedImpact;
    public AudioClip[] sfxUnarmedBlock;
    public AudioClip[] sfxMultiImpact;
}
