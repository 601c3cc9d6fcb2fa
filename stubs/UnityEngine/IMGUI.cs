// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUISkin, Event) and Screen: nothing is drawn;
// every control of a frame is recorded (kind, screen rect, text or texture name) for the host to print,
// and Button and TextField answer to the frame's input as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720 in this stub, and writable; in Unity both follow the real window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public enum ScaleMode { StretchToFill, ScaleToFit }
	public enum EventType { MouseDown, MouseUp, Repaint, repaint = Repaint }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public Vector2 mousePosition;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }
		public static implicit operator GUIStyle(string styleName)
		{
			GUIStyle style = GUI.skin?.FindStyle(styleName);
			if (style == null) Debug.LogError("Unable to find style '" + styleName + "' in skin '" + GUI.skin?.name + "'");
			return style ?? new GUIStyle(styleName);
		}
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle button = new GUIStyle("button");
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle FindStyle(string styleName)
		{
			return new[] { button }.Concat(customStyles)
				.FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
		}
	}

	public static class GUI
	{
		public struct Control
		{
			public string kind, text;
			public Rect rect;
			public override string ToString() { return string.Format("{0,-8} {1} {2}", kind, rect, text); }
		}
		public static List<Control> drawn = new List<Control>();
		static List<Control> recording = new List<Control>();
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static readonly Dictionary<object, int> depths = new Dictionary<object, int>();
		static object current;
		static string nextControlName, focused;

		public static Color color = Color.white;
		public static GUISkin skin;
		public static int depth
		{
			get { return current != null && depths.TryGetValue(current, out int d) ? d : 0; }
			set { if (current != null) depths[current] = value; }
		}
		internal static int DepthOf(object behaviour) { return depths.TryGetValue(behaviour, out int d) ? d : 0; }

		// One frame of OnGUI: an input pass when the frame has a click, then the repaint pass that records.
		internal static void RunFrame(Action callAll)
		{
			bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0);
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (down || up) Pass(callAll, new Event { type = up ? EventType.MouseUp : EventType.MouseDown, mousePosition = mouse });
			recording = new List<Control>();
			Pass(callAll, new Event { type = EventType.Repaint, mousePosition = mouse });
			drawn = recording;
		}
		static void Pass(Action callAll, Event e)
		{
			Event.current = e;
			GUISkin startSkin = skin;
			callAll();
			skin = startSkin;
			color = Color.white;
			groups.Clear();
		}
		internal static void SetCurrent(object behaviour) { current = behaviour; }

		static Rect Screenwise(Rect r)
		{
			foreach (Vector2 g in groups) { r.x += g.x; r.y += g.y; }
			return r;
		}
		static void Record(string kind, Rect r, string text)
		{
			if (Event.current != null && Event.current.type == EventType.Repaint)
				recording.Add(new Control { kind = kind, rect = Screenwise(r), text = text ?? "" });
		}
		static bool Clicked(Rect r)
		{
			Event e = Event.current;
			return e != null && e.type == EventType.MouseUp && Screenwise(r).Contains(e.mousePosition);
		}

		public static void BeginGroup(Rect position) { groups.Push(new Vector2(position.x, position.y)); }
		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }

		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", position, image?.name); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("texture", position, image?.name); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { Record("texture", position, image?.name); }
		/// <summary>
		/// A click is only a mouse-up inside the rect here, so a drag that ends on a button clicks
		/// it; Unity's also needs the mouse-down on that button.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { Record("button", position, text); return Clicked(position); }
		public static bool Button(Rect position, Texture image) { return Button(position, image, skin?.button); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { Record("button", position, image?.name); return Clicked(position); }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name) { focused = name; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			string controlName = nextControlName ?? "field@" + Screenwise(position);
			nextControlName = null;
			if (Clicked(position)) focused = controlName;
			if (focused == controlName && Event.current.type == EventType.Repaint && (Input.typed.Length > 0 || Input.GetKeyDown(KeyCode.Backspace)))
			{
				text = text ?? "";
				if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
				text += Input.typed;
				Input.typed = "";
				if (text.Length > maxLength) text = text.Substring(0, maxLength);
			}
			Record("field", position, text);
			return text;
		}
	}

	public static class GL
	{
		/// <summary>
		/// GL calls do nothing here; no matrix is kept or changed.
		/// </summary>
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
			if (Event.current != null) GUI.DrawTexture(screenRect, texture);
		}
		/// <summary>
		/// Only a Texture2D source is copied, scaled by nearest pixel; from any other source, such
		/// as a RenderTexture, dest is left unchanged, unlike Unity.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { dest.CopyFrom(source as Texture2D); }
	}
}
