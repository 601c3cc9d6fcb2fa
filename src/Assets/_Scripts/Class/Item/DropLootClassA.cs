/*
 * Serializable loot drop entry: a treasure class with a level and a count.
 */
using System;
using UnityEngine;

[Serializable]
public class DropLootClassA {
    public TreasureClass TC;
    public int lvl;
    public int count;
}
