/*
 * Caches one scene object per type, searching again when there is no entry or the cached object
 * was destroyed, which Unity reports as null.
 */
using UnityEngine;
using System.Collections.Generic;

public static class InstanceFinder {
	private static Dictionary<System.Type, Object> sInstances = new Dictionary<System.Type, Object>();
	public static T Find<T>() where T : Object {
		System.Type type = typeof(T);
		Object instance;
		if (!sInstances.TryGetValue(type, out instance) || instance == null) {          
			instance = Object.FindObjectOfType<T>();
			sInstances[type] = instance;
		}
		return (T)instance;
	}
}
