using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Unity only serializes fields whose types are serializable. LevelClass is neither [Serializable]
/// nor a Unity object, so dungeon is not saved with this class.
/// </summary>
[Serializable]
public class EventClass                     // properties of a quest
{
    // Quest DATA
    public eEventID eventID;                // Because event counter functions (every return statement only true for the counter) 
    public LevelClass dungeon;              // this dungeon reward is given when the unit reaches log.goal after all traps
    public TriggerClass trigger;            // trigger where the quest belongs to
    public string entityID;                 // ID of the spawned Entity
    public NPC npc;                         // NPC
    public eTriggerType triggerType;
    public eChestTC chestTC;
    public MonsterClass monClass;           // the monsterClass instance the unit has to kill in an event
    public eEnemyQualityType enemyQuality;              // quality of with the monster spawns
}

#region // OBJECT CLASS
/// <summary>
/// Asset form of an item property. PropertyClassNew repeats these fields, so a new field added here
/// usually has to be added there as well.
/// </summary>
public class PropertyClass : ScriptableObject
{

    public int value;
    public ePropModType modType;

    public eExecMode execMode;

    /// <summary>
    /// Created empty, so a new instance never holds a null list.
    /// </summary>
    public List<eItemCompType> itemComponent = new List<eItemCompType>();

    public List<eCompType> totalComponent = new List<eCompType>();

    public string description;
    public int impDesc;
    public int bigValue;
    public int costMultiplier;

    public bool autoPlusSign;
}

/// <summary>
/// Plain serializable copy of PropertyClass that can be stored per item in ItemClass.property. It
/// also adds affixFrequency.
/// </summary>
[Serializable]
public class PropertyClassNew
{
    public int value;
    public int bigValue;
    public ePropModType modType;

    public eExecMode execMode;

    public List<eItemCompType> itemComponent = new List<eItemCompType>();

    public List<eCompType> totalComponent = new List<eCompType>();

    public string description;
    public int impDesc;
    public int costMultiplier;
    /// <summary>
    /// Exists only on this form; PropertyClass has no such field.
    /// </summary>
    public int affixFrequency;

    public bool autoPlusSign;
}
#endregion // OBJECT CLASS

#region // QUEST CLASS

/// <summary>
/// Runtime form of QuestEditor. rootQuest, level and followUp point to other types there, and
/// quality is named enemyQuality here.
/// </summary>
[System.Serializable]
public class QuestClass
{
    public EventClass questEvent;                   // Event where user has to do something to obtain this quest

    public string title;                            // This is the title
    public string questID;                          // ID thisquest is identified by (obviously a unique one)
    public bool hidden;                             // Hidden until user started this one
    public bool isStoryQuest;                   // Needed for special ingame button highlight for story quests to complete
    /// <summary>
    /// Unity stores [Serializable] class fields inline, so this is saved as a nested copy rather
    /// than a shared reference. Each quest in a chain nests one level deeper.
    /// </summary>
    public QuestClass rootQuest;                    // Scriptable Object of root
    public string rootQuestID;                      // Available until user started this one

    public bool completed;                          // Marked as complete whne user fullfilled all quest demands

    // Quest Messages
    public string questDescription;

    [Header("On Load Quest")]
    public bool popUpLoad;
    public string textOnLoad;
    public bool showQuickMessageLoad;          // Instead using an popUp window a small message will be shown on top
    public string quickMessageLoad;
    public AudioClip soundFXOnLoad;

    [Header("On Finish Quest")]
    public bool popUpFinish;
    public string textOnFinish;
    public bool showQuickMessageFinish;        // Instead using an popUp window a small message will be shown on top
    public string quickMessageFinish;
    public AudioClip soundFXOnFinish;


    [Header("Quest Pointer")]
    // Show pointer
    public bool showPointer;                        // Pointer ingame to find a triigger to complete a quest

    [Header("Type of Quest")]
    public eQuestLink link;                         // Associated with trigger or boss or else
    public eTriggerType triggerType;                // If linked to trigger what type shall the trigger be
    public eChestTC chestTCType;                   // Chests that can be opened (defined by user) to complete this quest
    public eQuestLevelAction levelAction;           // Completion method

    // ... at a special entity
    public int entityIndex;
    public eEntityType entityType;
    public string entityID;                         // wich entity to watch
    public string entityName;                       // Name of entitiy

    // ... talk to special qest NPC
    public string NPCname;                          // Name of the NPC of this quest
    public int NPCIndex;

    // ... reach level...
    public LevelClass level;

    // @.... quest with enemies:
    public eQuestEnemyAction enemyAction;
    public eQuestEnemyAction entityEnemyAction;
    public MonsterClass monClass;
    public eEnemyQualityType enemyQuality;
    public int actionCount;             // How man important monsters to kill

    // Counter for filling up an objective
    public int counter;

    // Following quest title
    public QuestEditor[] followUp;                  // Additional quest after this one has been finished

    // REWARDS
    public bool giveRewards;
    public bool showRewards;
    /// <summary>
    /// Shares the QuestEditor.strRewards struct, so changing that struct affects both classes.
    /// </summary>
    public QuestEditor.strRewards reward;
}
#endregion // QUEST CLASS

#region // QUEST EDITOR
[Serializable]
public class QuestEditor : ScriptableObject             // QUEST EDITOR
{
    public string title;                                    // This is the title
    public string questID;                                  // ID thisquest is identified by (obviously a unique one)
    public bool hidden;                                     // Hidden until user started this one
    public bool isStoryQuest;                           // Needed for special ingame button highlight for story quests to complete
    public QuestEditor rootQuest;                           // Scriptable Object of root
    public string rootQuestID;                              // Available until user started this one

    /// <summary>
    /// Hidden in the Inspector. It holds the runtime QuestClass paired with this asset.
    /// </summary>
    [HideInInspector]
    public QuestClass thisQuestClass;

    // Quest Messages

    [Header("On Load Quest")]
    public bool popUpLoad;
    public string textOnLoad;
    public bool showQuickMessageLoad;               // Instead of showing an window in front it will be shown on top as quickmessage
    public string quickMessageLoad;
    public AudioClip soundFXOnLoad;

    [Header("On Finish Quest")]
    public bool popUpFinish;
    public string textOnFinish;
    public bool showQuickMessageFinish;             // Instead of showing an window in front it will be shown on top as quickmessage. Leaves allways space unless another message comes
    public string quickMessageFinish;
    public AudioClip soundFXOnFinish;

    [Header("Quest Pointer")]
    // Show pointer
    public bool showPointer;                        // If ingame pointer shall be shown if any trigger for completing this quest if their weren't closed yet

    [Header("Type of Quest")]

    // Type of quest
    public eQuestLink link;                         // If linkt to trigger, boss level or anything else
    public eTriggerType triggerType;                // If linked to trigger what type shall the trigger be of
    public eChestTC chestTCType;                    // If quest require the user to open levels
    public eQuestLevelAction levelAction;           // Completion method

    // at special entity
    public int entityIndex;
    public eEntityType entityType;
    public string entityID;                         // wich entity to watch
    public string entityName;                       // Name of entitiy

    // Talk to qest NPC
    public string NPCname;                          // Name of the NPC that is the contact for this quest
    public int NPCIndex;

    // Reach level...
    public LevelEditor level;                       // Level to reach to complete this quest

    // Kill monsters
    public eQuestEnemyAction enemyAction;
    public eQuestEnemyAction entityEnemyAction;
    public MonsterClass monClass;
    public eEnemyQualityType quality;
    public int actionCount;             // How man important monsters to kill

    // REWARD: Quest award after doing all
    public strRewards reward;
    /// <summary>
    /// type and value are separate lists. Code that pairs them by index needs equal lengths. The
    /// struct creates neither list, so both are null unless set.
    /// </summary>
    [Serializable]
    public struct strRewards
    {
        // Type of reward
        public List<eQuestRewardType> type;            // Set of Quest Rewards

        // Values of rewards
        public List<int> value;                        // Value for rewards
        public eQuestRewardItem itemType;
        public eItemQuality itemQuality;
        public int itemLvl;
    }
    public bool giveRewards;
    public bool showRewards;                        // Shows the reward

    /// <summary>
    /// Created empty. QuestClass.followUp is an array instead.
    /// </summary>
    public List<QuestEditor> followUp = new List<QuestEditor>();                  // Additional quest to follow up on
}
#endregion // QUEST EDITOR
