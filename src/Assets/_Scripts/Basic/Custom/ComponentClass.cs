/*
 * Serializable pair of a component type and its integer value.
 */
using System;
using UnityEngine;

[Serializable]
public class ComponentClass {
    public eCompType type;
    public int value;
}
