using UnityEngine;
/// <summary>
/// Spawn request data. Its entity fields match those on EnemyObject.
/// </summary>
public class EnemySpawn {
    public string nameID;
    public MonsterClass monClass;
    public int lvl;
    public float life;
    public Vector2Int pos;

    public eEnemyQualityType quality;
    public int uniqueIndex;  //-> Unique ID from EntityList!
    public bool isEntity;    //-> Entity flag from EntityList!
    public string entityID;  //-> Unique string for linking to LevelEditor.triggerOnDeath
    public eAuraType auraType;
}
