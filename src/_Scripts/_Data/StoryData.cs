/*
 * Declares plain serializable data holders with no behaviour of their own. StoryData gathers a
 * character's saved state: stats, equipped and carried items, gold, skills, dungeon tiers and
 * quests. Arcade_Mode holds per-difficulty tables plus the score and timing of a run. SkillBoost,
 * Tutorial and MessageClass group the settings and runtime fields of an energy boost, a tutorial
 * popup and an on-screen message. Only StoryData references another type declared here, through
 * its nested ItemSave.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Exposes fields only, with no methods, so keeping related fields consistent with each other is
/// left to the code that reads and writes them.
/// </summary>
[System.Serializable]
public class StoryData
{
    //character
    public string player_name;
    public float player_lvl;
    public float player_exp;
    public int player_statPointsAvaliable;
    //stat
    public float player_str;
    public float player_dex;
    public float player_vit;
    //skill
    public int player_skillPointsAvaliable;
    public int player_skillPointsUsed;

    //inventory save
    [System.Serializable]
    public struct ItemSave
    {
        //original
        public int itemIndex;
        /// <summary>
        /// Each ItemSave stores one item by value, and refers to its models, icon, drop sound and
        /// set data through path strings rather than object references.
        /// </summary>
        public string nameID;
        public string strPrefix;
        public string strSuffix;
        public string modelBodyPath;
        public string modelDropPath;
        public string iconTexturePath;
        public string dropSoundPath;
        public float iconSize;
        //parmeters                
        public bool invBig;
        public bool identified;

        public float durability;
        public int maxDurability;
        public int qLvl;
        public eItemType type;
        public eItemQuality quality;
        //include equip              
        public int reqStrength;
        public int reqDexterity;
        public int reqVitality;
        public int reqLevel;
        //armor                        
        public int defense;
        public int blockChance;
        public float blockRate;
        //weapons                      
        public float damMin;
        public float damMax;

        public eWeaponType wType;
        public bool twoHand;
        public float attSpeed;
        public float attackRange;

        public float strDamBonus;
        public float dexDamBonus;
        public float damFire;
        public float damIce;
        public float damPoison;
        //potion                       
        public float potionLifeMax;
        public float potionLife;
        public float potionLifeReg;
        public float potionSips;
        //set                          
        public string setDataPath;
        public string setItemId;
        //properites                    
        public List<ItemComponent> component;
        /// <summary>
        /// Components and properties are kept as lists, so an item may carry any number of each,
        /// including none.
        /// </summary>
        public List<PropertyClassNew> property;
    }

    //inventory
    public List<ItemSave> bodyItem;
    /// <summary>
    /// A list of lists, so carried items are grouped: the outer index picks a group and the inner
    /// list holds that group's ItemSave entries.
    /// </summary>
    public List<List<ItemSave>> inventoryItem;

    //golds
    public int gold;

    //skill
    public List<int>[] skillLevel;
    /// <summary>
    /// skillLevel and skillPoints are arrays of lists, so each array slot owns its own
    /// variable-length list of ints.
    /// </summary>
    public List<int>[] skillPoints;
    /// <summary>
    /// Vector2Int packs two ints per equipped skill slot.
    /// </summary>
    public Vector2Int[] skillsEquip;

    //dungeontier
    public int[] tierLvl;

    public int checkpointDungeon;
    //quest    
    public List<string> questListOpen;
    public List<string> questListClosed;
    public List<string> questIds;
    public List<int> questActionCounter;

    public List<int> dungeonTierIndex;
}

/// <summary>
/// Collects the settings and results of an arcade run; the score exists both as ints and as
/// ready-made strings in stringScore and stringTop.
/// </summary>
[System.Serializable]
public class Arcade_Mode
{
    public eGameDifficulty difficulty;
    /// <summary>
    /// The arrays ending in OnDifficulty sit beside the difficulty field, and their lengths are set
    /// outside this class.
    /// </summary>
    public int[] dungeonIndexOnDifficulty;
    public int[] hubIndexOnDifficulty;
    public int[] hellIndexOnDifficulty;
    public float[] findMagicBonusOnDifficulty;
    public float[] sgLimitOnDifficulty;

    public int stageIndex;
    public int maxStage;
    public string strPlayername;
    public int rank;
    public int topRank;
    public int score;
    public int oldScore;
    public string stringScore;
    public string stringTop;
    public string stringText;
    public int resultScoreScale;

    public float timeStart;
    public float playTime;
    public float timeDurationDungeon;
    public int startGold;

    public float damTotalMelee;
    public float damTotalRanged;
    public float alarmTime;
    public bool deflowered;
    public bool sgOpen;
    public bool replayed;
}

[System.Serializable]
public class SkillBoost
{
    public GameObject goEnergy;
    public Material matEnergy;
    public GameObject[] goGlow;
    public float value;
    public float drain;
    public float drainMax;
    public float drainBase;
    public float drainMod;
    public float stayDelay;
    /// <summary>
    /// The per-stage arrays below are separate fields, so nothing here keeps their lengths equal;
    /// each takes whatever size is assigned in the Inspector or by other code.
    /// </summary>
    public float[] drainModStage;
    public float[] triggerValue;
    public float[] killPush;
    public bool[] isActive;
    public int[] attackSpeed;
    public int[] critChance;
    public AudioClip[] clip;
    public ParticleSystem particle;
}

[System.Serializable]
public class Tutorial
{
    public bool random;
    public bool triggered;
    public bool started;
    public bool active;
    public bool done;
    public Texture2D texture;
    public Rect posTexture;
    public string text;
    public Rect posText;
    public int orientation;
    public float delay;

    /// <summary>
    /// HideInInspector keeps these layout rects and the start time out of the Inspector, while they
    /// stay public for other code to set.
    /// </summary>
    [HideInInspector] public Rect rectTexture;
    [HideInInspector] public Rect rectText;
    [HideInInspector] public Rect rectOK;
    [HideInInspector] public Rect rectCancel;
    [HideInInspector] public Rect rectTextBox;
    [HideInInspector] public float timeStarted;
}

[System.Serializable]
public class MessageClass
{
    public string text;
    public string header;
    public bool showGUI;
    public bool requestActive;

    /// <summary>
    /// startTime and deltaTime are stored beside the stay and fade durations below, which the
    /// message timing is compared against.
    /// </summary>
    public float startTime;
    public float deltaTime;

    public bool stayTimer;
    public float stayDuration;
    public float fadeInDuration;
    public float fadeOutDuration;

    //fading in 
    public Color alphaCol;

    public Color colorText;
    public Color colorInfo;
    public Color colorHeader;
    public float fontSizeText;
    public float fontSizeHeader;
    public float fontSizeRank;
    /// <summary>
    /// State, type and position are enum values, so each message is in exactly one of each at a
    /// time.
    /// </summary>
    public eMessageState state;
    public eMessageType type;
    public eMessagePos pos;

    public Texture2D texMsgStandard;
    public Texture2D texLvlUpBG;
    public Texture2D texLvlUpText;
    public Texture2D texLvlUpRank;
    public Texture2D texDead;
    public Texture2D texBtContinue;
    public Texture2D texBtCancel;
    public Texture2D texBtReplay;
    public Texture2D texBtRevive;

    public Rect rectTexture;
    public Rect rectText;
    public Rect rectHeader;
    public Rect rectButtonLeft;
    public Rect rectButtonCenter;
    public Rect rectButtonRight;
}
