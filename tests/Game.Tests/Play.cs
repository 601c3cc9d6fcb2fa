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
	// Taps what the game camera shows at a world position.
	public Play TapAt(Vector3 world)
	{
		Vector3 p = GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(world);
		return Run("tap " + (int)p.x + " " + (int)p.y);
	}
	// Taps the floor tile at a world position, in its middle.
	public Play TapWorld(float x, float z) { return TapAt(Dungeon_Control.Tile2Pos(Dungeon_Control.Pos2Tile(new Vector3(x, 0, z)))); }
	// Taps a scene object (a HUD button) where the game camera shows it.
	public Play TapObject(string name) { return TapAt(GameObject.Find(name).transform.position); }
	// Taps what stands on the floor (a trigger, an NPC) a unit above its foot.
	public Play TapBody(Transform body) { return TapAt(body.position + Vector3.up); }
	public IEnumerable<string> Screen() { return GUI.drawn.Select(c => c.text); }
	public bool Shows(string text) { return Screen().Contains(text); }
	public string Path(string file) { return System.IO.Path.Combine(dataPath, file); }

	// Settings of a player who has played before.
	public static void Played(string dir)
	{
		FileIO.SaveGameSettings(new GameSettings { alreadyPlayed = true, graphicsQuality = 3, audioVolume = new float[5], audioVolumeSave = new float[5], audioMute = new bool[5], pidPurchased = new bool[10],
			spEarned = new GUI_shop.SpEarned { vid1 = new(), vid2 = new(), game = new() }, showAdLastTime = new System.DateTime[4] });
	}
	// A character saved in the hub, as GUI_GameSettings.SaveArcadeGame writes it.
	public static void Saved(string dir)
	{
		ArcadeData save = new ArcadeData { player_name = "Hero", player_lvl = 1, player_skillPointsAvaliable = 3, deflowered = true, gold = 50, bodyItem = new List<StoryData.ItemSave>(),
			inventoryItem = new List<List<StoryData.ItemSave>> { new List<StoryData.ItemSave>() }, skillLevel = new List<int>[3], skillPoints = new List<int>[3],
			tierLvl = new int[3], skillsEquip = Enumerable.Repeat(new Vector2Int(-99, -99), 5).ToArray() };
		for (int i = 0; i < 3; i++) { save.skillLevel[i] = new List<int>(new int[20]); save.skillPoints[i] = new List<int>(new int[20]); }
		FileIO.SaveArcadeGame(save);
	}
	// Changes the hero's save that Saved wrote.
	public static Action<string> Edit(Action<ArcadeData> change)
	{
		return dir => { ArcadeData save = FileIO.LoadArcadeGame("Hero"); change(save); FileIO.SaveArcadeGame(save); };
	}
	// Continues from the title: the hero of Saved (then prepared further), or the save left in the last folder.
	public static Play Continue(Action<string> prepare = null, bool keep = false)
	{
		Play play = (keep ? new Play(dataPath: Play.last.dataPath) : new Play(dir => { Saved(dir); prepare?.Invoke(dir); })).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		for (int i = 0; i < 600 && !Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		return play;
	}
	// A new game from the title: a name typed, Start, and the generated dungeon loaded.
	public static Play NewGame(string name = "Hero", Action<string> prepare = null)
	{
		Play play = new Play(prepare).Until("texBtAgree").Run("press texBtAgree", "press newName");
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type " + name, "press texBtStartNew", "press texBtStart", "frames 5");
		for (int i = 0; i < 600 && !(Game()?.dungeon?.type == eLevelType.standard && Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		return play;
	}
	// Runs frames until a level of the type is loaded and ready.
	public Play Loaded(eLevelType type)
	{
		for (int i = 0; i < 600 && !(Game()?.dungeon?.type == type && Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		return this;
	}
	// Without its enemies (fighting is tested elsewhere) the hero is set down near a trigger of the level, as the walk there
	// would leave him (walking is tested elsewhere), and taps it.
	public Play ToTheTrigger(eTriggerType type)
	{
		Dungeon_Control dungeon = UnityEngine.Object.FindObjectOfType<Dungeon_Control>();
		foreach (Enemy_Control e in dungeon.Sector.Where(s => s != null).SelectMany(s => s.ROOT.GetComponentsInChildren<Enemy_Control>(true)))
			UnityEngine.Object.Destroy(e.gameObject);
		Player_Control hero = UnityEngine.Object.FindObjectOfType<Player_Control>();
		TriggerClass trigger = dungeon.Sector.Where(s => s != null).SelectMany(s => s.LOGIC.GetComponentsInChildren<TriggerClass>(true)).First(t => t.type == type);
		Vector2Int near = dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(trigger.transform.position), 4);
		hero.transform.position = Dungeon_Control.Tile2Pos(near);
		hero.movement.sectorLast = hero.movement.sectorNow;
		hero.movement.sectorNow = dungeon.tileMap[near.x, near.y].sector;
		hero.transform.parent = dungeon.Sector[hero.movement.sectorNow].LOGIC.transform;
		dungeon.UpdateSectorOcclusion(hero.movement.sectorNow, hero.movement.sectorLast);
		Run("seconds 4");
		while (Shows("texOkButton")) Run("press texOkButton");
		TapWorld(trigger.transform.position.x, trigger.transform.position.z);
		for (int i = 0; i < 120 && !trigger.activated && !Shows("btContinue"); i++) Program.Frames(1);
		return this;
	}
	public Play ToTheExit() { return ToTheTrigger(eTriggerType.arcadeExit); }
	// Through the hub's exit into the next crypt.
	public Play ToTheCrypt() { return TapWorld(16, 18).Run("seconds 2").TapWorld(16, 24).Run("seconds 2", "press btContinue").Loaded(eLevelType.standard); }
	// From the hub through its open hellgate into hell.
	public Play ToHell() { return TapWorld(22, 18).Run("seconds 3").TapBody(Trigger(eTriggerType.hellgate).transform).Run("seconds 4", "press btContinue").Loaded(eLevelType.hell); }
	// Taps an NPC and waits for the hero to walk there and open its window.
	public Play TalkTo(NPC npc)
	{
		TapBody(npc.transform).Run("seconds 1");
		for (int i = 0; i < 600 && !Game().guiInfo[(int)eGuiMode.merchant].on && !Game().guiInfo[(int)eGuiMode.crafting].on; i++) Program.Frames(1);
		return Run("frames 2");
	}
	// Taps a drawn control's rect (GUI's origin top left), in its middle or at a share of its width.
	public Play TapRect(Rect r, float at = 0.5f) { return Run("tap " + (int)(r.x + r.width * at) + " " + (int)(UnityEngine.Screen.height - r.y - r.height / 2)); }
	public static Player_Control Hero() { return UnityEngine.Object.FindObjectOfType<Player_Control>(); }
	public static NPC Npc(string name) { return UnityEngine.Object.FindObjectsOfType<NPC>().First(n => n.name == name); }
	public static TriggerClass Trigger(eTriggerType type) { return UnityEngine.Object.FindObjectsOfType<TriggerClass>().First(t => t.type == type); }
	public static Game_Control Game() { return UnityEngine.Object.FindObjectOfType<Game_Control>(); }
}
