using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Logic Objects

// Type = object type | Name = Name | Position | Does it have a special trigger | Towards waht level should it spawn
[Serializable]
public class LogicObject
{
    // This function is used to connect logic with entities
    public eLogicObject type;
    public string name;

    // Models
    public GameObject prefab;

    // Position of Object
    public Vector3 position;
    public Quaternion rotation;

    // Spawned property to initialize all global objects during loading
    public bool used;
    public int spawnLvl;               // Quest lvl requirement

    // special trigger associated with object
    public TriggerClass trigger;
    /// <summary>
    /// Null unless assigned. It lists the grid tiles that belong to trigger.
    /// </summary>
    public List<Vector2Int> triggerTiles;   // Tiles that belong to this trigger

    /// <summary>
    /// Selects the lookup: entities are found by entityID, other objects are taken from the dungeon
    /// object list. entityID only matters when this is true.
    /// </summary>
    public bool isEntity;               // If entity then its in the list not an dungeon object
    public string entityID;             // Entity objects are seached by ID string

    public string questLinked;          // Quest linked to this logicObject
}
