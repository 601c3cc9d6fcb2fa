/*
 * Describes one dungeon tier as plain serializable data: identity and layout (sector set,
 * blueprints, entities), enemy population limits, champion and rare chances with tier-wide and
 * per-sector caps, breakable and chest counts, hellgate and shrine chances, audio, lighting and
 * arcade values. The Header attributes only add labels in the Unity Inspector and change no
 * behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TierClass {
    public bool large;                          //for Minimap-Calculation
    public string nameID;
    public SectorDirInfo sectorDir;
    public eSectorSet setType;
    public int lvl;
    public eLevelType type;
    public string pathToHub;
    public Texture2D loadingScreen;
    public List<LevelBlueprint> blueprint;
    /// <summary>
    /// Entity, population and shrine entries use struct types nested in LevelEditor.
    /// </summary>
    public List<LevelEditor.strEntities> entities;              //chest, etc...
    /// <summary>
    /// Both stacked Header attributes show in the Inspector above maxEnemyCount.
    /// </summary>
    [Header("Enemy Population")]
    [Header("! Check Parent-Level for total Spawn-Points")]
    public int maxEnemyCount;
    public List<LevelEditor.structPopulation> enemyGroup;       //Populationstyles
    [Header("Champion Chance")]
    public float championChance;            //-> Tier-based
    public int championMax;                 //-> Tier-based
    public int championMaxSector;           //-> Sector-based
    [Header("Rare Chance")]
    public float rareChance;                //-> Tier-based
    public int rareMax;                     //-> Tier-based
    public int rareMaxSector;               //-> Sector-based
    [Header("Chests")]
    public eCount maxBreakableCount;
    public eCount maxChestCount;
    public float treasureChance;
    [Header("Hellgate")]
    public float hellgateChance;
    [Header("Shrines")]
    public float shrineChance;
    public List<LevelEditor.strShrine> shrineList;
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
    [Header("Arcade")]
    public float experienceScale;
    public string startMessage;
    public string endMessage;
    public int gold;
}
