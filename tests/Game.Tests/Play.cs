using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, in a data folder of the test's own, and plays host commands.
public class Play
{
	public readonly List<string> log = new List<string>();
	public readonly string dataPath;
	public static Play last;

	// Starts afresh in a new data folder, or again in the one given.
	public Play(Action<string> prepare = null, string dataPath = null)
	{
		last = this;
		this.dataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", this.dataPath);
		Engine.log = line => log.Add(line);
		prepare?.Invoke(this.dataPath);
		Scenes.Start();
	}
	public Play Run(params string[] commands)
	{
		foreach (string c in commands) Program.Run(c);
		return this;
	}
	// Runs frames until the text is on the screen, at most a minute of game time.
	public Play Until(string text)
	{
		for (int i = 0; i < 1800 && (i == 0 || !Shows(text)); i++) Program.Frames(1);
		Assert.True(Shows(text), text + " never shown");
		return this;
	}
	// Taps the floor at a world position, through the game camera.
	public Play TapWorld(float x, float z)
	{
		Vector3 p = GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, 0, z));
		return Run("tap " + (int)p.x + " " + (int)p.y);
	}
	// Taps a scene object (a HUD button) where the game camera shows it.
	public Play TapObject(string name)
	{
		Vector3 p = GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find(name).transform.position);
		return Run("tap " + (int)p.x + " " + (int)p.y);
	}
	public IEnumerable<string> Screen() { return GUI.drawn.Select(c => c.text); }
	public bool Shows(string text) { return Screen().Contains(text); }
	public string Path(string file) { return System.IO.Path.Combine(dataPath, file); }
}
