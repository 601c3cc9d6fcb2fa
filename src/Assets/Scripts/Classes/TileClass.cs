using UnityEngine;
using System;
using UnityEngine.Events;
using Random = UnityEngine.Random;

[System.Serializable]
public class TileClass {
	/// <summary>
	/// For example, sector 3 is bit value 1 &lt;&lt; 3 = 8, so the sector must fit the bitfield
	/// width.
	/// </summary>
	public int			sector;			//dungeon sector id = bit no in bitfield
	public eTileType	type;			//type:wall, player etc.
	public eTileEntity	entity;			//type:empty, spawn, monster etc.
	public Enemy_Control enemy;			//enemy data
	public TriggerClass	trigger;		//trigger data
	public bool			isSpawn;		//1/13 im Sektor, single/multi
	public TileEffectClass tileEffect;	//ground effects (see TileEffect.cs)
	public eMinimapType	minimapType;	//what type it shows in minimap
}
