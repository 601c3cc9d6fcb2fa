using System;
using System.Collections.Generic;
using UnityEngine;

#region // SECTOR CLASS
/// <summary>
/// Plain data for one sector. The lists are not created here, so code must assign them before
/// adding entries.
/// </summary>
[Serializable]
public class SectorTile
{
    public eSectorTileType type;
    public int rotation;                    // For sector tile baking

    public List<Vector2Int> connPos;        // Connection Pos of paths

    // A* variables
    public int G;
    public int maxG;
    public int H;
    public int maxH;

    // Sector function calculation
    public eSectorFunction sectorFunction;
    public int emptyTiles;

    // Spawning 
    public List<Vector2Int> spawnTiles;

    // Culling management
    public List<int> PVS;                   // Array of potentially visible sectors

    // Sector Prefab Layout
    public GameObject ROOT;
    public GameObject VIS;

    public string sectorPath;
    public Quaternion sectorRotation;
    public Vector3 sectorPosition;
    public string sectorName;

    public GameObject LOGIC;

    public List<EnemySpawn> enemySpawn;
    public List<Enemy_Control> enemy;

    public List<LogicObject> goLogicList;
    public List<EnemyObject> goEnemyList;
    public List<VisObject> goVisPrefabList;
}

// Node structure for path calculation
public class NodeClass
{
    public Vector2Int pos;
    public Vector2Int posPar;          // parent to each node

    // Additional values for step calculations
    public float H;
    public float G;
    public float F;

    /// <summary>
    /// Sort key for List.Sort, which puts the lowest F first. float.CompareTo places NaN before
    /// every number.
    /// </summary>
    public static int CompareNodeF(NodeClass a, NodeClass b)
    {
        return a.F.CompareTo(b.F);
    }
}

public class SectorNode
{
    public Vector2Int pos;
    public Vector2Int toPos;            // Previous pos: Direction field calc
    public Vector2Int fromPos;          // Previous pos: Direction field calc

    public int G;
    public int H;
    public int F;

    /// <summary>
    /// Ranks nodes by total cost. CompareTo avoids the overflow that a - b could hit on large ints.
    /// </summary>
    public static int CompareNodeF(SectorNode a, SectorNode b)
    {
        return a.F.CompareTo(b.F);
    }
    /// <summary>
    /// Ranks by the heuristic alone and ignores G.
    /// </summary>
    public static int CompareNodeH(SectorNode a, SectorNode b)
    {
        return a.H.CompareTo(b.H);
    }
}
#endregion // SECTOR CLASS
