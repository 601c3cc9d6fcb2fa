using System;
using UnityEngine;

/// <summary>
/// Serializable record of one placed enemy. entityID links it to LevelEditor death triggers.
/// </summary>
[Serializable]
public class EnemyObject {
    public MonsterClass monClass;
    public Vector2Int pos;
    public string goName;
    public int level;
    public float maxLife;
    public float life;
    public eEnemyQualityType quality;
    public Enemy_Control enemy;
    public bool isEntity;    //-> Entity flag from EntityList!
    public string entityID;  //-> Unique string for linking to LevelEditor.triggerOnDeath
    public eAuraType auraType;
 
}
