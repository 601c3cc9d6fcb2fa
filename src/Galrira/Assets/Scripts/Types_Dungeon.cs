using System.Collections.Generic;
using UnityEngine;
using System;

// For Save system 
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



// Class: Load leveldatas sceen by screen while transfering to level
[Serializable]
public class LoadLevelClass
{
    /// <summary>
    /// Load state that is advanced stage by stage. inProgress marks that a load is running.
    /// </summary>
    public bool inProgress;                         // Tells the Game that a level is loaded
    public eLoadLevelStage stage;                   // enum for the load proggress in game

    // Level Management 
    public Vector2Int mapRange;                     // Mapsize +1 for arrayspawn
    public DungeonSave savedDungeon;                // Template for spawning
    public LevelClass levelToLoad;                  // Class for lightmap and dungeon spawn
    public eSpawnType spawnTypeToLoad;              // For obstacleOjb. Way to spawn

    // in case of loading a tier
    public bool tierUpRunning;

    // Things that performs while transfer (arcade purpose)
    public bool newGameStart;
    public bool dungeonIsReadyToPlay;               // Set dungeon to play mode
    public int sectorIndex;                         // first sector to spawn
    public int enemyCount;                          // Enemies to spawn after all sector are done
    public int enemyIndex;                          // Index of Sectors
    public float progress;

    // Respawn Management
    public float respawnStartTime;                  // At this time the UI respawn message starts

    public bool goToHell;
}


// Class Statistics for Ingame Stats Screen
public class DungeonStatistics
{
    /// <summary>
    /// Not serializable and has no initializers. killedEnemies and totalEnemies are null until
    /// allocated, and every counter starts at 0.
    /// </summary>
    public float startTime;                             // Time from the begining of the dungeon
    public float playtime;                              // Overall playtime

    public int[] killedEnemies;                         // Number of killed enemies
    public int[] totalEnemies;                          // Total enemies

    public int openedChests;                            // Number of opened chests
    public int totalChests;                             // Total chests

    public int lootedGold;                              // Loot
    public int totalGold;                               // Total gold in dungeon

    public int usedShrines;                             // Shrines used
    public int totalShrines;                            // Total shrines in dungeon

    public float gotDamage;                             // Total damage user got 
    public float damageOutMelee;                        // Damage done with a melee weapon
    public float damageOutRanged;                       // Damage done with a range weapon

    

    // How user got his Kills
    public int attackMelee;
    public int attackRanged;

    // Damage by Opponent Attacks
    public int gotHitMelee;                             // Got damage hit by a melee attack
    public int gotHitRanged;                            // Got damage shot by a range attack

    // Damage by Enviroment
    public int gotHitTileEffect;                        // Got damage by the tile effect
    
    // Not over whole dungeon
    public int averagePlayTime;                         // Average Level time
    
    public bool loaded;
    public bool cleared;                                // needed to see if dungeon is clear

    public string clearedText;
}



// Class LevelClass: Main definition of Dungeon/Sectors
public class LevelClass
{
    // Tier informations
    [Header("Dungeon lvlUp")]
    public DungeonTierEditor tier;      // Scriptable object of all information about dungeons tier behaviour

    /// <summary>
    /// LevelClass is the runtime form of a LevelEditor asset. Several lists there are arrays here
    /// (addExit, quest, randomChest), and LevelEditor links become LevelClass links, so copying
    /// between them must convert.
    /// </summary>
    public int tierIndex;       // Index of dungeon inside of tier (the more the higher the lvl)

    public DungeonStatistics stats;

    [Header("Dungeon Stats")]
    // Loadscreen
    public bool forceCreateThisDungeonNew;          // Can be used to force a loaded dungeon on the next playtime (for dungeon essence etc.)
    public SectorDirInfo sectorDir;                 // Contains all generated Sector prefabs paths. Only one set for each dungeon.

    public eSectorSet setType;
    public string nameID;                           // Dungeon identifier
    public Texture2D loadingScreen;                 // Loadscreen
    
    public int spawnLvl;                            // Spawnlvl of Dungeon. Higher Dungeonlvls rise ingame enemylevel a little bit
    public int dungeonIndex;                        // Required for up in tier mechanic
    public eLevelType type;                         // Type of Level

    // Link
    public string pathToHub;                    // Wire double linked lists. If its string then its a hub potal to open the dungeonSelectWindow
    public LevelBlueprint[] blueprints;         // Blueprints. 2 are needed. Advanced until all sector are used or invalid blueprint

    // Portals
    [Header("Portals")]
    public Vector3 checkpointPos;       // Set after a Checkpoints are activated
    public Quaternion checkpointRot;    // Set after a Checkpoints are activated
    /// <summary>
    /// entry and exit link levels in both directions. When relinking, each pair must keep pointing
    /// at each other.
    /// </summary>
    public LevelClass entry;            // Pointer to previous level using backwards list
    public LevelClass exit;             // Pointer to neext level

    public bool hasCheckpoint;          // Checkpoints that units respawn
    public bool hasExitToHub;           // exit to main world

    [Serializable]
    public struct strExit               // Additional wire for special connections
    {
        public LevelClass toLevel;
        public eSectorPos pos;          // wich sector side
    }
    public strExit[] addExit;           // Array anymore than one connection is required: Multiple dungeon entrys towns or open end dungeons

    [Header("Quest")]
    public QuestEditor[] quest;

    // Quest entities
    [Serializable]
    public struct strEntities
    {
        public EntityClass entity;     // Entity Object to spawn
        public eSectorPos pos;          // Wich Side (can be multiple sides)
    }
    public List<strEntities> entities;

    // Enemy Manager
    [Header("Enemy Population")]
    public string pathToLevelAsset;         // For Data Saving
    public int maxEnemyCount;
    /// <summary>
    /// enemyGroup and shrineList reuse the nested structs of LevelEditor, so changing those structs
    /// changes both classes.
    /// </summary>
    public LevelEditor.structPopulation[] enemyGroup;

    // Enemy Behaviour
    public float championChance;
    public int championMax;
    public int championMaxSector;               // max monster per secotr
    public float rareChance;
    public int rareMax;
    public int rareMaxSector;

    // Chest + treasure spawning
    [Header("Chest Partitioning")]
    public eCount maxBreakableCount;
    public eCount maxChestCount;

    // Other breakables
    public GameObject[] randomChest;

    public float treasureChance;
    public GameObject treasure;

    public float hellgateChance;
    public LevelClass hellgateLevel;      // Level to open (set at beginning of dungeon run)
    public bool hellgateClosed;

    // Shrines
    public float shrineChance;
    public List<LevelEditor.strShrine> shrineList;

    // Arcade
    [Header("Arcade")]
    public float experienceScale;
    public string startMessage;
    public string endMessage;
    public int gold;

    [Header("Audio")]
    public AudioClip sfxOnLoaded;                   // when player visit last time
    public AudioClip sfxAmbientMusic;               // short stinger
    public AudioClip ambientLoop;                   // music that plays in loop
    public List<AudioClip> ambientClips;            // random outdoor soundls
    public float ambientDelay;                      // timedelay for playing ambient sound in underground

    [Header("Light")]
    public float ambientLightIntensity;             // Base light intensity factor
    public float torchLightIntensity;               // Intensity
    public float torchLightRange;                   // Range
    public float torchLightHeight;                  // Height of light
}


// Level Editor: Scriptable object to define a level
[Serializable]
public class LevelEditor : ScriptableObject
{
    /// <summary>
    /// Hidden in the Inspector. It holds the runtime LevelClass paired with this asset.
    /// </summary>
    [HideInInspector]
    public LevelClass thisLevelClass;

    public SectorDirInfo sectorDir;                 // Contains all generated Sector prefabs paths
    public eSectorSet setType;
    public Texture2D loadingScreen;                 // Loadscreen
    public string dungeonName;
    public int spawnLvl;
    public DungeonTierEditor tier;
    public eLevelType type;                         // Type of Level

    // Link
    public string pathToHub;
    public LevelBlueprint[] blueprints;

    // Portals
    public LevelEditor entry;
    public LevelEditor exit;
    public bool hasCheckpoint;
    public bool hasExitToHub;

    [Serializable]
    public struct strExit
    {
        public LevelEditor toLevel;
        public eSectorPos pos;
    }
    /// <summary>
    /// This is a List here but an array in LevelClass.addExit.
    /// </summary>
    public List<strExit> addExit;

    // Quest entities
    [Serializable]
    public struct strEntities
    {
        public EntityEditor entity;
        public eSectorPos pos;
    }
    public List<strEntities> entities;

    public List<QuestEditor> quest;

    // Enemy Population
    public int maxSpawnPoints;
    public int maxEnemyCount;
    public string pathToThisLevelAsset;             // For Data Saving

    [Serializable]
    public struct structPopulation
    {
        public int weight;
        public float percent;
        public MonsterClass monsterClass;
        public int maxEnemyLevelAdd;
        public eSpawnDistance2Goal distanceToGoal;
    }
    public List<structPopulation> enemyGroup;

    // Enemy Behaviour
    public float championChance;
    public int championMax;
    public int championMaxSector;
    public float rareChance;
    public int rareMax;
    public int rareMaxSector;

    // Chest Partitioning
    public eCount maxBreakableCount;
    public eCount maxChestCount;
    public List<GameObject> randomChest;

    public float treasureChance;
    public GameObject treasure;

    public float hellgateChance;
    public LevelEditor hellgateLevel;

    // Shrines
    public float shrineChance;
    [Serializable]
    public struct strShrine
    {
        public int weight;
        public eShrineType type;            // Shrinetype to spawn here
    }
    public List<strShrine> shrineList;

    [Header("Arcade")]
    public float experienceScale;
    public string startMessage;
    public string endMessage;
    public int gold;

    [Header("Audio")]
    public AudioClip sfxOnLoaded;
    public AudioClip sfxAmbientMusic;
    public AudioClip ambientLoop;
    public List<AudioClip> ambientClips;
    public float ambientDelay;

    [Header("Light")]
    public float ambientLightIntensity;
    public float torchLightIntensity;
    public float torchLightRange;
    public float torchLightHeight;
}


// Blueprint: Positions of the level layout
public class LevelBlueprint : ScriptableObject
{
    /// <summary>
    /// Grid layout asset. Each role is a set of x,y cells, and any of the arrays may be empty.
    /// </summary>
    public string nameID;
    public Pos size;
    public Pos[] start;
    public Pos[] goal;
    public Pos[] special1;
    public Pos[] special2;
    public Pos[] special3;
    public Pos[] special4;
    public Pos[] obstacle;
    public Pos[] exitToHub;
    public Pos[] entity1;
    public Pos[] entity2;
    public Pos[] entity3;
    public Pos[] entity4;

    public float linearChance;
    public float connChance;
    public float connDistance;

    /// <summary>
    /// A plain int pair. Code that works with Vector2Int must convert it.
    /// </summary>
    [Serializable]
    public struct Pos
    {
        public int x;
        public int y;
    }
}


// Sector prefab paths ordered by function, type and variation
public class SectorDirInfo : ScriptableObject
{
    /// <summary>
    /// Paths are indexed as functions[f].types[t].variations[v]. The lists start empty on a new
    /// asset, not null.
    /// </summary>
    public List<FunctionClass> functions = new List<FunctionClass>();

    [Serializable]
    public class FunctionClass
    {
        public List<TypeClass> types = new List<TypeClass>();
    }

    [Serializable]
    public class TypeClass
    {
        public List<VariationClass> variations = new List<VariationClass>();
    }

    [Serializable]
    public class VariationClass
    {
        /// <summary>
        /// Not serialized, so this reference is gone after the asset is saved or reloaded. Only
        /// sectorPath persists, and the prefab must be loaded again from it.
        /// </summary>
        [NonSerialized]
        public GameObject sectorPrefab;
        public string sectorPath;
    }
}
