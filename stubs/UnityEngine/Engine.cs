// Stand-in for Unity's player loop and runtime services: the frame loop (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, coroutines, end-of-frame Destroy), scenes, Time, Application, Debug and the
// serializer's defaults and copies. The host drives it with Engine.RegisterScene, LoadFirstScene and Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static bool loadingAsset;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		public static string activeScene { get; private set; }
		public static Action<string> log = Console.WriteLine;
		internal static void Write(object message) { log(message == null ? "Null" : message.ToString()); }

		public static void RegisterScene(string sceneName, Action builder) { sceneBuilders[sceneName] = builder; }

		// Runs one frame of the player loop, then what the frame scheduled (Destroy, scene loads).
		public static void Frame()
		{
			Time.BeginFrame();
			foreach (MonoBehaviour b in Behaviours()) if (!b.started) { b.started = true; Call(b, "Start"); }
			Physics.StepTriggers();
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "Update");
			StepCoroutines();
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "LateUpdate");
			GUI.RunFrame(() => { foreach (MonoBehaviour b in Behaviours().OrderByDescending(b => GUI.DepthOf(b))) if (b.started) { GUI.SetCurrent(b); Call(b, "OnGUI"); } });
			foreach (Object o in pendingDestroy.ToList())
				if (o.destroyAt <= Time.time) { pendingDestroy.Remove(o); DestroyNow(o); }
			Input.EndFrame();
			if (pendingScene != null) LoadNow();
		}

		// Starts afresh: every object goes, then the scene is built.
		public static void LoadFirstScene(string sceneName)
		{
			foreach (GameObject go in sceneObjects.ToList()) DestroyNow(go);
			pendingDestroy.Clear();
			coroutines.Clear();
			LoadScene(sceneName);
			LoadNow();
		}
		public static void LoadScene(string sceneName) { LoadScene(sceneName, null); }
		internal static void LoadScene(string sceneName, AsyncOperation op)
		{
			if (!sceneBuilders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: no builder is registered");
			pendingScene = sceneName;
			pendingOperation = op;
		}
		static void LoadNow()
		{
			string sceneName = pendingScene;
			pendingScene = null;
			foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null && !g.transform.root.gameObject.keepOnLoad).ToList())
				DestroyNow(go);
			activeScene = sceneName;
			log("[Scene] loaded " + sceneName);
			sceneBuilders[sceneName]();
			if (pendingOperation != null) pendingOperation.isDone = true;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.Where(g => !g.destroyed).ToList(); }
		static List<MonoBehaviour> Behaviours()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
				.Where(b => !b.destroyed && b.enabled && b.awoken).ToList();
		}

		internal static void Awaken(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken || b.destroyed) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabled && !b.destroyed) Call(b, "OnEnable");
		}
		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (!b.gameObject.activeInHierarchy && active) continue;
				if (active && !b.awoken) Awaken(b);
				else if (b.enabled) Call(b, active ? "OnEnable" : "OnDisable");
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				go.transform.destroyed = true;
				sceneObjects.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null && b.awoken)
				{
					if (b.enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable");
					Call(b, "OnDestroy");
				}
				comp.gameObject.components.Remove(comp);
				if (comp is Collider col) Physics.all.Remove(col);
				coroutines.RemoveAll(c => c.owner == b);
			}
			o.destroyed = true;
		}

		// Calls a message method (Awake, Update, OnGUI...) as Unity does: any access, no arguments; an
		// exception is logged and the frame goes on.
		public static void Call(object target, string method, params object[] args)
		{
			MethodInfo m = null;
			for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, args.Select(a => a.GetType()).ToArray(), null);
			if (m == null) return;
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator e && target is MonoBehaviour b) StartCoroutine(b, e);
			}
			catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
		}

		public static void SendToAll(string method, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours()) Call(b, method, args);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			Advance(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		static void StepCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (c.waiting != null && !c.waiting()) continue;
				Advance(c);
				if (c.done) coroutines.Remove(c);
			}
		}
		static void Advance(Coroutine c)
		{
			c.waiting = null;
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex); more = false; c.stack.Clear(); break; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) { float until = Time.time + w.seconds; c.waiting = () => Time.time >= until; }
				else if (y is Coroutine other) c.waiting = () => other.done;
				else if (y is AsyncOperation op) c.waiting = () => op.isDone;
				return;
			}
			c.done = true;
		}

		// Instantiate: copies the hierarchy and its components' serialized fields; references inside the copy
		// point to the copy.
		internal static Object Clone(Object original, Action<GameObject> place)
		{
			if (original is ScriptableObject so)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
				Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
				copy.name = so.name + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
			place?.Invoke(clone);
			if (clone.activeInHierarchy) ActiveChanged(clone, true);
			return original is GameObject ? clone : map[original];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObjectRef = go;
				if (c is Behaviour b) ((Behaviour)copy).enabledRaw = b.enabledRaw;
				go.components.Add(copy);
				if (copy is Collider col) Physics.all.Add(col);
				map[c] = copy;
			}
			foreach (Transform child in src.transform) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		internal static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		public static Type FindType(string typeName)
		{
			if (!typeCache.TryGetValue(typeName, out Type type))
			{
				foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
				type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName) ?? a.GetTypes().FirstOrDefault(t => t.Name == typeName && t.Namespace?.StartsWith("UnityEngine") == true)).FirstOrDefault(t => t != null);
				typeCache[typeName] = type;
			}
			return type;
		}
	}

	// Unity's serializer: which fields it keeps, the defaults it gives them, and its copies.
	public static class Serializer
	{
		public static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType))
						yield return f;
		}
		static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute)) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System");
		}

		public static void FillDefaults(object target) { FillDefaults(target, 0); }
		static void FillDefaults(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null && !typeof(Object).IsAssignableFrom(t))
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsClass && (t.IsGenericType || t.GetConstructor(Type.EmptyTypes) != null)) { value = Activator.CreateInstance(t); FillDefaults(value, depth + 1); }
					else if (t.IsClass) { value = RuntimeHelpers.GetUninitializedObject(t); FillDefaults(value, depth + 1); }
					f.SetValue(target, value);
				}
				else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute)) && t.Namespace != "UnityEngine")
				{
					FillDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			object result = v.GetType().IsValueType ? v : RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, result, map);
			return result;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)watch.Elapsed.TotalSeconds; } }
		public static readonly float frameLength = 1f / 30f;
		static readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		internal static void BeginFrame()
		{
			// deltaTime is always 1/30 second and time advances by exactly that each frame,
			// however long the frame really took; in Unity both follow real elapsed time.
			deltaTime = frameLength;
			time += deltaTime;
		}
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		/// <summary>
		/// Always reports a Linux player, and isEditor is always false, whatever machine runs it,
		/// unlike Unity, which reports the real one.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string version { get { return "0.1"; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Gives the program's own folder, unlike Unity's data folder of the built game.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath
		{
			get
			{
				// Taken from the GAME_DATA_PATH environment variable, or a save folder under the
				// working directory, and created if missing; Unity derives its path from the
				// company and product names.
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "save");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			// The operation is done at the end of the frame the load was asked in, when the scene
			// is built all at once; Unity loads in the background over later frames.
			AsyncOperation op = new AsyncOperation();
			Engine.LoadScene(name, op);
			return op;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Write(message); }
		public static void LogWarning(object message) { Engine.Write("Warning: " + message); }
		/// <summary>
		/// Warnings and errors go to the same output as logs and are told apart only by their
		/// prefix, while Unity keeps them as separate log types.
		/// </summary>
		public static void LogError(object message) { Engine.Write("Error: " + message); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}
