// Stand-in for Unity's Input: mouse, touches, keys and typed characters, fed frame by frame by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's TouchPhase also has Moved. Without it here, a held touch is only ever reported as
	/// Stationary.
	/// </summary>
	public enum TouchPhase { Began, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}
	public enum KeyCode { Backspace = 8, Escape = 27, Space = 32, Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, F1 = 282 }

	public static class Input
	{
		public static Vector3 mousePosition { get; private set; }
		static bool held, down, up;
		static readonly List<Touch> touches = new List<Touch>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static string typed = "";

		/// <summary>
		/// Only button 0 is modelled, so buttons 1 and 2 always read false, whereas Unity reports
		/// the right and middle mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && (held || up); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Host side: what the next frame sees.
		public static void Press(Vector2 position) { mousePosition = position; down = true; held = true; SetTouch(position, TouchPhase.Began); }
		public static void Hold(Vector2 position) { mousePosition = position; held = true; SetTouch(position, TouchPhase.Stationary); }
		public static void Release(Vector2 position) { mousePosition = position; held = false; up = true; SetTouch(position, TouchPhase.Ended); }
		public static void Key(KeyCode key) { keysDown.Add(key); }
		public static void Type(string text) { typed += text; }
		static void SetTouch(Vector2 position, TouchPhase phase)
		{
			touches.Clear();
			touches.Add(new Touch { fingerId = 0, position = position, phase = phase });
		}
		internal static void EndFrame()
		{
			down = up = false;
			if (!held) touches.Clear();
			else if (touches.Count > 0) SetTouch(touches[0].position, TouchPhase.Stationary);
			keysDown.Clear();
			typed = "";
		}
	}
}
