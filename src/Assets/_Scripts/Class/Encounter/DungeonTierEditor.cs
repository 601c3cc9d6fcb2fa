/*
 * Asset that holds the list of dungeon tier definitions.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonTierEditor : ScriptableObject {
	public List<TierClass> tierList;
}
