// Stand-in for Unity's Resources: the game's assets are JSON files under Resources/ beside the program
// (src/Assets/Resources, copied there by the build), one file an asset:
//   a ScriptableObject    {"type": "LevelEditor", "field": value, ...}
//   a prefab              {"type": "GameObject", "name", "tag", "layer", "active", "position", "rotation" (Euler),
//                          "scale", "components": [{"type": "BoxCollider", "size": [1, 2, 1]}, ...], "children": [...]}
// A field that holds an asset names its Resources path ("models/trigger/chest"); inside a prefab "#" names its
// root and "#a/b" a child. Vectors, colours and rects are arrays of numbers, enums their member names. An asset's or
// component's own field named "type" is written "_type", "type" naming its class.
// The same path gives the same instance. Art with no file (Texture2D, AudioClip, Material...) is a blank
// placeholder named after its path; a .png file is loaded as a real texture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			path = path.Replace('\\', '/').TrimEnd('/');
			if (loaded.TryGetValue(path, out Object cached) && type.IsInstanceOfType(cached)) return cached;
			string file = Path.Combine(root, path);
			Object asset = null;
			if (File.Exists(file + ".json")) asset = Read(path, File.ReadAllText(file + ".json"));
			else if (File.Exists(file + ".png"))
			{
				Texture2D tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
				tex.LoadImage(File.ReadAllBytes(file + ".png"));
				asset = loaded[path] = tex;
			}
			else if (type != typeof(Object) && IsArt(type)) asset = loaded[path] = Placeholder(type, path);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories)
				.Where(f => f.EndsWith(".json") || f.EndsWith(".png")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(Path.GetRelativePath(root, f).Replace('\\', '/').Replace(".json", "").Replace(".png", ""), typeof(T)))
				.OfType<T>().ToArray();
		}
		/// <summary>
		/// This stub's body is empty and it returns nothing, so every asset stays in the path
		/// cache. Unity's method returns an AsyncOperation and unloads assets that nothing
		/// references.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static bool IsArt(Type t)
		{
			return typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Shader)
				|| t == typeof(GUISkin) || t == typeof(Mesh) || t == typeof(RuntimeAnimatorController) || t == typeof(AnimationClip)
				|| t == typeof(Audio.AudioMixer) || t == typeof(Audio.AudioMixerGroup);
		}
		// A blank stand-in for art that the project does not ship.
		public static Object Placeholder(Type type, string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(64, 64) { name = name };
			if (type == typeof(RenderTexture)) return new RenderTexture(64, 64, 24) { name = name };
			if (type == typeof(Material)) return new Material((Shader)Placeholder(typeof(Shader), "Standard")) { name = name };    // a new material's shader, as Unity's default
			Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		static Object Read(string path, string json)
		{
			JsonElement e = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
			string typeName = e.GetProperty("type").GetString();
			string name = Path.GetFileName(path);
			if (typeName == "GameObject")
			{
				Engine.loadingAsset = true;
				GameObject go;
				List<Action> links = new List<Action>();
				try { go = BuildObject(e, null, links); }
				finally { Engine.loadingAsset = false; }
				go.name = name;
				loaded[path] = go;
				links.ForEach(link => link());
				return go;
			}
			Type type = Engine.FindType(typeName) ?? throw new InvalidDataException(path + ": no type " + typeName);
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Placeholder(type, path);
			asset.name = name;
			loaded[path] = asset;
			SetFields(asset, e, null);
			return asset;
		}

		static GameObject BuildObject(JsonElement e, Transform parent, List<Action> links)
		{
			GameObject go = new GameObject(Str(e, "name") ?? "GameObject", true);
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
			if (e.TryGetProperty("active", out JsonElement active)) go.activeSelf = active.GetBoolean();
			go.transform.SetParent(parent, false);
			if (e.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = (Vector3)Value(typeof(Vector3), p, null);
			if (e.TryGetProperty("rotation", out JsonElement r)) go.transform.localRotation = Quaternion.Euler((Vector3)Value(typeof(Vector3), r, null));
			if (e.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = (Vector3)Value(typeof(Vector3), s, null);
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement c in comps.EnumerateArray())
				{
					Type type = Engine.FindType(c.GetProperty("type").GetString()) ?? throw new InvalidDataException("no component type " + c.GetProperty("type").GetString());
					Component comp = go.GetComponent(type) is Transform t && type == typeof(Transform) ? t : go.AddComponent(type);
					links.Add(() => SetFields(comp, c, go.transform.root));
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement child in children.EnumerateArray()) BuildObject(child, go.transform, links);
			return go;
		}
		static string Str(JsonElement e, string property) { return e.TryGetProperty(property, out JsonElement v) ? v.GetString() : null; }

		static void SetFields(object target, JsonElement e, Transform prefabRoot)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type" && target is Object) continue;
				string name = p.Name == "_type" && target is Object ? "type" : p.Name;
				FieldInfo f = Serializer.Fields(type).FirstOrDefault(x => x.Name == name);
				PropertyInfo prop = f == null ? type.GetProperty(name) : null;
				if (f == null && (prop == null || !prop.CanWrite)) throw new InvalidDataException(type.Name + " has no field " + name);
				if (f != null) f.SetValue(target, Value(f.FieldType, p.Value, prefabRoot));
				else prop.SetValue(target, Value(prop.PropertyType, p.Value, prefabRoot));
			}
		}

		static object Value(Type t, JsonElement v, Transform prefabRoot)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.GetString();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
			if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t);
			if (typeof(Object).IsAssignableFrom(t)) return Reference(t, v.GetString(), prefabRoot);
			if (v.ValueKind == JsonValueKind.Array && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
				float At(int i) { return i < n.Length ? n[i] : 0f; }
				if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
				if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
				if (t == typeof(Vector2Int)) return new Vector2Int((int)At(0), (int)At(1));
				if (t == typeof(Color)) return new Color(At(0), At(1), At(2), n.Length > 3 ? n[3] : 1f);
				if (t == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
				if (t == typeof(Quaternion)) return Quaternion.Euler(At(0), At(1), At(2));
			}
			if (t.IsArray)
			{
				JsonElement[] items = v.EnumerateArray().ToArray();
				Array a = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Value(t.GetElementType(), items[i], prefabRoot), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Value(t.GetGenericArguments()[0], item, prefabRoot));
				return list;
			}
			object obj = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (t.GetConstructor(Type.EmptyTypes) != null && !t.IsValueType) obj = Activator.CreateInstance(t);
			Serializer.FillDefaults(obj);
			SetFields(obj, v, prefabRoot);
			return obj;
		}

		static Object Reference(Type t, string path, Transform prefabRoot)
		{
			if (string.IsNullOrEmpty(path)) return null;
			GameObject go;
			if (path.StartsWith("#"))
			{
				Transform found = path.Length == 1 ? prefabRoot : prefabRoot?.Find(path.Substring(1));
				go = found == null ? throw new InvalidDataException("no child " + path) : found.gameObject;
			}
			else
			{
				if (!typeof(Component).IsAssignableFrom(t)) return Load(path, t) ?? throw new InvalidDataException("no asset " + path + " (" + t.Name + ")");
				go = Load<GameObject>(path) ?? throw new InvalidDataException("no prefab " + path);
			}
			return t == typeof(GameObject) || t == typeof(Object) ? go : (Object)go.GetComponent(t);
		}
	}
}
