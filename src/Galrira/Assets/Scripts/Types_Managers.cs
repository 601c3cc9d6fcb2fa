using System;
using UnityEngine;

using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Asset that defines one enemy type: stats, AI ranges, skills, damage, resistances and sounds.
/// </summary>
public class MonsterClass : ScriptableObject
{
    [Header("Basic Stats")]
    public eEnemyQualityType quality;
    public eLootType TCtype;                // What TC will drop

    // Name of the enemy
    public string NameID;
    public float experience;                // Given experience when killed
    public string[] specialName;

    // Models
    public GameObject body;

    // Items, random chosen
    public GameObject[] item1Hand;
    public GameObject[] itemShield;

    // Swarm = min und max 10 max over 30 single only 1
    public int minGroup;
    public int maxGroup;

    [Header("AI-Behaviour")]
    public EnemyBehaviour AI;
    [Serializable]
    public struct EnemyBehaviour
    {
        public float visibleRange;                  // Can see if opponent is in that range
        public float spotRange;                     // Imediatly triggers if opponent is in that range
        public float chanceToSpot;                  // Whether enemy can see you
        public float spotInterval;                  // Interval for chanceToSpot
        public float agroRange;                     // Range in which the enemy agros, otherwise stays calm
        public float agroDuration;                  // For how long the enemy agroes if getting hit
        public float rushRange;                     // Range in wich enemy starts melee attack
        public float alertRange;                    // RAnge in which enemy alert others
        public float alertChance;                   // chance to alert others in that range
        public bool listenToOtherDied;              // if other ally with priority died he gets alerted
    }

    [Header("Aura")]
    public float auraChance;
    public eAuraType auraType;                    // Buff, debuff or thorn
    public float auraValue;
    public float auraRange;
    public bool noDamageAura;                           // damage given of skill to auranient cause you cant control or change it

    [Header("Skill-Behaviour")]
    public strSkillBehaviour skill;
    [Serializable]
    public struct strSkillBehaviour
    {
        public eEnemySkillType type;                    // Whether this enenmy has a special skill
        public float resurrectChance;
        public float resurrectInterval;
    }

    // What the monster does
    [Serializable]
    public struct StateMachine
    {
        public eEnemyState stateType;
        public float duration;
        public float delay;
        public float chance;
    }
    /// <summary>
    /// Defaults to an empty array, so a new asset has no states instead of null.
    /// </summary>
    [Header("Statemachine")]
    public StateMachine[] state = new StateMachine[0];

    [Header("Life")]
    public float lifeMin;
    public float lifeMax;
    public float lifeReg;       // regeneration of enemys

    [Header("Movement")]
    public float rushSpeed;

    [Header("Offensive Stats")]
    // Items
    public eEnemyAttackMode attackMode;                 // for special attack types
    public eGrenadeType grenadeType;
    public int grenadeEffectRadiusMin;
    public int grenadeEffectRadiusMax;  

    // Attack damage
    public float damMin;
    public float damMax;
    public float attRange;
    public float attSpeed;
    public float attFrequency;                      // How oftern he attacks
    public float attRating;                         // for percentage chance to hit opponent

	// Special Ability:
    public float lifeDrain;

    // Element special damage
    public int damIce;
    public float durIce; 
    public int damFire;
    public float durFire;
    public int damPoison;
    public float durPoison;
    public int damBleeding;
    public float durBleeding;
    public int damMagic;
    public float durMagic;

    // Special Damages
    public int damDeath;
    public int damDeathRange;

    // Reflection on attack
    public float damReflect;  

    [Header("Resistances")]
    public ResistanceClass[] resist;        // Elemental resistance
    /// <summary>
    /// Field initializers such as CtC, toBlock and AStarDepth only apply to newly created assets.
    /// Assets already saved keep their stored values.
    /// </summary>
    public float CtC = 5;                   // Critical Attack Chance (CtC)

    [Header("Defensive Stats")]
    public float defenseRating;     // chance for enemy to defend
    public float toBlock = 0.05f;   // chance for this enemy blocking
    public float damDecrease;       // Armor for enemy

    // Navigation
    public int AStarDepth = 100;


    // Special for audio file options defined by user
    [Serializable]
    public struct SoundClip
    {
        public eEnemySoundType soundType;      // Type of sound he produces
        public eEnemySpeakerType speakerType;  // How to place 3d audio

        // there are three audio clips for random chosing of noise
        public AudioClip[] clip;
    }
    public SoundClip[] soundClip;
}
