/*
 * Serializable snapshot of a generated dungeon: its level, map and sector ranges, the sector and
 * tile data, and the loot lying on the floor.
 */
using System;
using UnityEngine;

[Serializable]
public class DungeonSave {
    public LevelClass dungeon;
    public Vector2Int mapRange;
    public Vector2Int sectorRange;
    public int sectorCount;
    public int maxG;
    private int depth;
    public SectorTile[] Sector;
    public TileClass[,] tile;
    //Memory
    public Texture2D texMinimap;    //not used
    public Texture2D texFoW;        //not used
    public LootClass[] floorLoot;
}
