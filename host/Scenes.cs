// The scene builders. Each scene is a JSON tree in host/Scenes (the Resources format of stubs/UnityEngine/Resources.cs,
// copied beside the program as Resources/scenes/ with the prefabs that the scenes' objects hold), holding the scene's
// objects with their inspector values. Inspector art that the project does not ship is a blank placeholder named after
// its field.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	public static void Start()
	{
		Engine.RegisterScene("startGame", () => Build("scenes/startGame"));
		Engine.RegisterScene("game", () => Build("scenes/game"));
		Engine.LoadFirstScene("startGame");
	}

	static void Build(string path)
	{
		foreach (GameObject prefab in Resources.LoadAll<GameObject>("scenes"))
			foreach (Component c in prefab.GetComponentsInChildren<Component>(true)) PlaceholderArt(c);
		GameObject scene = Resources.Load<GameObject>(path);
		GameObject copy = UnityEngine.Object.Instantiate(scene);
		foreach (Transform root in copy.transform) root.SetParent(null);
		UnityEngine.Object.Destroy(copy);
	}

	static void PlaceholderArt(object target)
	{
		foreach (FieldInfo f in Serializer.Fields(target.GetType()))
			if (f.GetValue(target) == null && (typeof(Texture).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(AudioClip) || f.FieldType == typeof(Material)))
				f.SetValue(target, Resources.Placeholder(f.FieldType, f.Name));
	}
}
