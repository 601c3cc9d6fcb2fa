// The start: plays Unity's part. Builds the first scene, registers the others, runs frames at 30 a second
// and reads commands, one a line, from a script file or standard input; Debug.Log goes to the output.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Start();
		using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
			for (string line = input.ReadLine(); line != null; line = input.ReadLine())
				if (!Run(line)) break;
		return 0;
	}

	// Runs one command; false once it is "quit".
	public static bool Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		Console.WriteLine("> " + line.Trim());
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			case "seconds": Frames((int)Math.Round(float.Parse(w[1]) / Time.frameLength)); break;
			case "tap": Tap(new Vector2(float.Parse(w[1]), float.Parse(w[2])), 0f); break;
			case "hold": Tap(new Vector2(float.Parse(w[1]), float.Parse(w[2])), float.Parse(w[3])); break;
			case "drag": Drag(new Vector2(float.Parse(w[1]), float.Parse(w[2])), new Vector2(float.Parse(w[3]), float.Parse(w[4]))); break;
			case "press":
				string name = string.Join(" ", w.Skip(1));
				GUI.Control[] found = GUI.drawn.Where(c => c.text == name && c.kind != "label").ToArray();
				if (found.Length == 0) { Console.WriteLine("no control '" + name + "' on the screen"); break; }
				Rect r = found.Last().rect;
				Tap(new Vector2(r.x + r.width / 2, Screen.height - (r.y + r.height / 2)), 0f);
				break;
			case "key": Input.Key(Enum.Parse<KeyCode>(w[1])); Frames(1); break;
			case "type": Input.Type(line.Trim().Substring(5)); Frames(1); break;
			case "screen": foreach (GUI.Control c in GUI.drawn) Console.WriteLine("  " + c); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	static void Tap(Vector2 at, float seconds)
	{
		Input.Press(at);
		Frames(1);
		for (int i = 0; i < (int)Math.Round(seconds / Time.frameLength); i++) { Input.Hold(at); Frames(1); }
		Input.Release(at);
		Frames(1);
	}

	// A touch put down, moved over six frames and lifted.
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.Press(from);
		Frames(1);
		for (int i = 1; i <= 6; i++) { Input.Hold(from + (to - from) * (i / 6f)); Frames(1); }
		Input.Release(to);
		Frames(1);
	}
}
