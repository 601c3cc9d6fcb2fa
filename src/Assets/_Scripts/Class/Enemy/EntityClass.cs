/*
 * Two entity types. EntityClass is the runtime record and can hold live Enemy_Control and
 * TriggerClass objects. EntityEditor is the asset form, with the same identity, monster, trigger
 * and quest fields, a lvl field in place of spawnLvl, and a linkedToQuest flag.
 */
using UnityEngine;

public class EntityClass {
    public string nameID;
    public string uniqueID;
    public eEntityType type;
    public MonsterClass monClass;
    public Enemy_Control enemy;
    public GameObject triggerPrefab;
    public TriggerClass trigger;
    public int spawnLvl;
    public int triggerUniqueID;
    public GameObject triggerUniquePrefab;
    public string questLinked;
}

public class EntityEditor : ScriptableObject {
    public string nameID;
    public string uniqueID;
    public eEntityType type;
    public MonsterClass monClass;
    public GameObject triggerPrefab;
    public int lvl;
    public int triggerUniqueID;
    public GameObject triggerUniquePrefab;
    public string questLinked;
    public bool linkedToQuest;
}
