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
	/// <summary>
	/// Set by each constructor. Continue(keep: true) and the file checks after a pause read its
	/// folder.
	/// </summary>
	public static Play last;

	// Starts afresh in a new data folder, or again in the one given.
	public Play(Action<string> prepare = null, string dataPath = null)
	{
		last = this;
		// A fresh temporary folder per Play keeps saves from one test out of the next.
		this.dataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
		// Set before prepare and Scenes.Start, so both the prepared saves and the game use this
		// folder.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", this.dataPath);
		Engine.log = line => log.Add(line);
		// Runs before Scenes.Start so its files exist when the title loads.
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
		// i == 0 forces one frame, so Shows reads a frame drawn after the call. 1800 frames are 60
		// s at the 30 frames per second Fight counts.
		for (int i = 0; i < 1800 && (i == 0 || !Shows(text)); i++) Program.Frames(1);
		Assert.True(Shows(text), text + " never shown");
		return this;
	}
	// Taps what the game camera shows at a world position.
	public Play TapAt(Vector3 world)
	{
		Vector2 p = Pixel(world);
		return Run("tap " + p.x + " " + p.y);
	}
	// The whole pixel where the game camera shows a world position: the one a tap there presses.
	static Vector2 Pixel(Vector3 world) { Vector3 p = GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(world); return new Vector2((int)p.x, (int)p.y); }
	// What the game's raycast for that tap meets (Input_Control's ray through the tapped pixel, on its layers), or null.
	public static Transform Meets(Vector3 world)
	{
		Camera cam = GameObject.Find("GameCam").GetComponent<Camera>();
		// The ray runs from the camera's position along the tapped pixel's direction, 50 units
		// long.
		return Physics.Raycast(cam.transform.position, cam.ScreenPointToRay(Pixel(world)).direction, out RaycastHit hit, 50,
			(1 << 13) | (1 << 8) | (1 << 10) | (1 << 11) | (1 << 15) | (1 << 17)) ? hit.transform : null;
	}
	// A HUD control (layer 10: a button, the joystick) takes a tap there.
	public static bool UnderHud(Vector3 world) { return Meets(world)?.gameObject.layer == 10; }
	// Taps the floor tile at a world position, in its middle.
	public Play TapWorld(float x, float z) { return TapAt(Dungeon_Control.Tile2Pos(Dungeon_Control.Pos2Tile(new Vector3(x, 0, z)))); }
	// Taps a scene object (a HUD button) where the game camera shows it.
	public Play TapObject(string name) { return TapAt(GameObject.Find(name).transform.position); }
	// Taps what stands on the floor (a trigger, an NPC) a unit above its foot.
	public Play TapBody(Transform body) { return TapAt(body.position + Vector3.up); }
	/// <summary>
	/// The texts and texture names of the controls drawn last frame.
	/// </summary>
	public IEnumerable<string> Screen() { return GUI.drawn.Select(c => c.text); }
	public bool Shows(string text) { return Screen().Contains(text); }
	public string Path(string file) { return System.IO.Path.Combine(dataPath, file); }

	// Settings of a player who has played before.
	public static void Played(string dir)
	{
		// The arrays are given fixed lengths, so settings read by eAudioMixerType index are in
		// range.
		FileIO.SaveGameSettings(new GameSettings { alreadyPlayed = true, graphicsQuality = 3, audioVolume = new float[5], audioVolumeSave = new float[5], audioMute = new bool[5], pidPurchased = new bool[10],
			spEarned = new GUI_shop.SpEarned { vid1 = new(), vid2 = new(), game = new() }, showAdLastTime = new System.DateTime[4] });
	}
	// Those settings, changed as the player set them.
	public static Action<string> Played(Action<GameSettings> change)
	{
		// Played writes the file first so there is one to load and change.
		return dir => { Played(dir); GameSettings settings = FileIO.LoadGameSettings(); change(settings); FileIO.SaveGameSettings(settings); };
	}
	// A character saved in the hub, as GUI_GameSettings.SaveArcadeGame writes it.
	public static void Saved(string dir)
	{
		// Gold 50 is what the exit and backup tests expect to find after a fallback.
		ArcadeData save = new ArcadeData { player_name = "Hero", player_lvl = 1, player_skillPointsAvaliable = 3, deflowered = true, gold = 50, bodyItem = new List<StoryData.ItemSave>(),
			inventoryItem = new List<List<StoryData.ItemSave>> { new List<StoryData.ItemSave>() }, skillLevel = new List<int>[3], skillPoints = new List<int>[3],
			tierLvl = new int[3], skillsEquip = Enumerable.Repeat(new Vector2Int(-99, -99), 5).ToArray() };
		// Three trees of 20 zeroed levels and points.
		for (int i = 0; i < 3; i++) { save.skillLevel[i] = new List<int>(new int[20]); save.skillPoints[i] = new List<int>(new int[20]); }
		FileIO.SaveArcadeGame(save);
	}
	// Changes the hero's save that Saved wrote.
	public static Action<string> Edit(Action<ArcadeData> change)
	{
		// Runs as Continue's prepare after Saved, so the hero's file exists.
		return dir => { ArcadeData save = FileIO.LoadArcadeGame("Hero"); change(save); FileIO.SaveArcadeGame(save); };
	}
	// Continues from the title: the hero of Saved (then prepared further), or the save left in the last folder.
	public static Play Continue(Action<string> prepare = null, bool keep = false)
	{
		// keep reuses the last folder and whatever the game saved there. Otherwise Saved, then
		// prepare, write a fresh hero.
		Play play = (keep ? new Play(dataPath: Play.last.dataPath) : new Play(dir => { Saved(dir); prepare?.Invoke(dir); })).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		// Up to 600 frames (20 s); it does not fail if the dungeon never gets ready.
		for (int i = 0; i < 600 && !Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		return play;
	}
	// A new game from the title: a name typed, Start, and the generated dungeon loaded.
	public static Play NewGame(string name = "Hero", Action<string> prepare = null)
	{
		Play play = new Play(prepare).Until("texBtAgree").Run("press texBtAgree", "press newName");
		// One Backspace for each of the seven characters of "newName".
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type " + name, "press texBtStartNew", "press texBtStart", "frames 5");
		// Waits for a standard level, so the title or hub being ready does not end the wait.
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
		// Sector entries can be null. Inactive children count too, so culled sectors lose their
		// enemies as well.
		foreach (Enemy_Control e in dungeon.Sector.Where(s => s != null).SelectMany(s => s.ROOT.GetComponentsInChildren<Enemy_Control>(true)))
			UnityEngine.Object.Destroy(e.gameObject);
		Player_Control hero = Hero();
		TriggerClass trigger = dungeon.Sector.Where(s => s != null).SelectMany(s => s.LOGIC.GetComponentsInChildren<TriggerClass>(true)).First(t => t.type == type);
		Vector2Int near = dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(trigger.transform.position), 4);
		hero.transform.position = Dungeon_Control.Tile2Pos(near);
		// sectorLast takes the old sector before sectorNow is overwritten, and occlusion is
		// updated from both.
		hero.movement.sectorLast = hero.movement.sectorNow;
		hero.movement.sectorNow = dungeon.tileMap[near.x, near.y].sector;
		hero.transform.parent = dungeon.Sector[hero.movement.sectorNow].LOGIC.transform;
		dungeon.UpdateSectorOcclusion(hero.movement.sectorNow, hero.movement.sectorLast);
		Run("seconds 4");
		while (Shows("texOkButton")) Run("press texOkButton");
		TapWorld(trigger.transform.position.x, trigger.transform.position.z);
		// Up to 120 frames (4 s), ending early on activation or a Continue button.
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
		// Waits for either a merchant or a crafting window.
		for (int i = 0; i < 600 && !Game().guiInfo[(int)eGuiMode.merchant].on && !Game().guiInfo[(int)eGuiMode.crafting].on; i++) Program.Frames(1);
		return Run("frames 2");
	}
	// The rect of the nth button drawn last frame with that text or texture name.
	public static Rect RectOf(string text, int nth = 0) { return GUI.drawn.Where(c => c.text == text && c.kind == "button").ElementAt(nth).rect; }
	// Taps a drawn control's rect (GUI's origin top left), in its middle or at a share of its width.
	public Play TapRect(Rect r, float at = 0.5f) { return Run("tap " + (int)(r.x + r.width * at) + " " + (int)(UnityEngine.Screen.height - r.y - r.height / 2)); }
	// Puts the level's enemies to sleep, for a test whose job is not the fight.
	public static void EnemiesAsleep() { Game().allEnemiesSleep = true; UnityEngine.Object.FindObjectOfType<Spawn_Control>().SetEnemiesSleep(); }
	public static Player_Control Hero() { return UnityEngine.Object.FindObjectOfType<Player_Control>(); }
	public static GUI_Inventory Inventory() { return UnityEngine.Object.FindObjectOfType<GUI_Inventory>(); }
	public static item_control Items() { return UnityEngine.Object.FindObjectOfType<item_control>(); }
	public static NPC Npc(string name) { return UnityEngine.Object.FindObjectsOfType<NPC>().First(n => n.name == name); }
	public static TriggerClass Trigger(eTriggerType type) { return UnityEngine.Object.FindObjectsOfType<TriggerClass>().First(t => t.type == type); }
	// Runs up to the given seconds of game time until the condition holds, as a player would: closing tutorial hints (which lock
	// floor taps), drinking the potion (Space) when life runs low, and, when the hero stands idle, tapping an awake enemy seen on
	// the screen (his target first) or, seeing none, walking toward the nearest living one (or, summoning, having one more come),
	// tapping only where no HUD control takes the tap (it would open a window, which ignores the taps that follow).
	public static string hunt = "";
	public static void Fight(Play play, System.Func<bool> until, float seconds = 60, bool walk = true, bool summon = false)
	{
		// seconds * 30 frames: 60 s is 1800.
		for (int i = 0; i < seconds * 30 && !until(); i++)
		{
			Player_Control hero = Hero();
			Assert.False(hero.AI.dead, "the hero died");
			if (play.Shows("texOkButton")) play.Run("press texOkButton");
			if (hero.life < hero.lifeMax / 3) play.Run("key Space");
			Enemy_Control[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isAlive).ToArray();
			// false sorts before true, so the hero's target comes first.
			Enemy_Control[] seen = enemies.Where(e => e.AI.isActive && e.AI.isOnScreen && e.AI.isVisible).OrderBy(e => e != hero.AI.targetEnemy).ToArray();  // his target first
			// Acts on every 60th frame only, giving taps and walks time to play out.
			if (summon && i % 60 == 59 && !enemies.Any(e => e.AI.isActive))
				Spawn("Skeleton");  // the crypt sends the next one
			else if (walk && i % 60 == 59 && hero.AI.state == ePlayerState.observe && enemies.Length > 0 && seen.Length == 0)
			{
				// toward the first corner of the way to the nearest one that has a way there, as far as a tap on the floor reaches
				Dungeon_Control dungeon = UnityEngine.Object.FindObjectOfType<Dungeon_Control>();
				Vector3 to = default;
				List<Vector2Int> path = null;
				foreach (Enemy_Control e in enemies.OrderBy(e => Vector3.Distance(e.transform.position, hero.transform.position)))
					if ((path = dungeon.MakePath(hero.transform.position, to = e.transform.position, 5000))?.Count > 0 && Vector2Int.Distance(path.Last(), e.movement.tile) < 3) break;
				// The first path tile more than 2 tiles from the hero, else the path's end. With
				// no path, straight toward the enemy.
				Vector3 next = path != null && path.Count > 0 ? Dungeon_Control.Tile2Pos(path.First(t => t != hero.movement.tile && Vector2Int.Distance(t, hero.movement.tile) > 2 || t == path.Last())) : to;
				foreach (float turn in new[] { 0f, 40f, -40f })  // and beside, where a trigger's collider takes the tap
					foreach (float step in new[] { 5f, 3.5f, 2f })
					{
						// The step is capped at the distance so it never overshoots next; the
						// point is set to floor height.
						Vector3 at = Dungeon_Control.UpdatePosHeight(hero.transform.position + Quaternion.Euler(0, turn, 0) * (next - hero.transform.position).normalized * Mathf.Min(step, Vector3.Distance(next, hero.transform.position)));
						// Once the hero walks, the remaining taps are skipped.
						if (hero.AI.state != ePlayerState.walk && !UnderHud(at))
							play.TapAt(at);
					}
				// Kept for the failure message below.
				hunt = "hunt " + (path == null ? "null" : path.Count + " to " + next) + " -> " + hero.AI.state;
			}
			else if (walk && i % 60 == 59 && hero.AI.state == ePlayerState.observe && seen.Length > 0)
				foreach (Enemy_Control e in seen.Where(e => !UnderHud(e.transform.position + Vector3.up)).Take(1))
					play.TapBody(e.transform);  // one that keeps away, not under a HUD control: tap it
			Program.Frames(1);
		}
		Assert.True(until(), "not reached in " + seconds + " s: hero " + Hero().AI.state + " life " + Hero().life + " exp " + Hero().exp + " at " + Hero().movement.tile +
			", alive " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isAlive).Select(e => e.movement.tile)) + ", " + hunt + ", awake " +
			string.Join(", ", UnityEngine.Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isActive).Select(e => e.AI.state + " " + e.life + " at " + e.distanceToPlayer)));
	}
	// A monster of the data set, put by the game's spawner on a free tile in sight some metres from the hero, or from a place.
	public static Enemy_Control Spawn(string monster, eEnemyQualityType quality = eEnemyQualityType.normal, float away = 4, Vector3? near = null)
	{
		Vector3 from = near ?? Hero().transform.position, hero = Hero().transform.position;
		Dungeon_Control dungeon = UnityEngine.Object.FindObjectOfType<Dungeon_Control>();
		// of the free tiles in sight around, the one farthest from the hero (when near a place) or the first
		Vector3? spot = null;
		for (int angle = 0; angle < 360; angle += 15)
		{
			// 24 directions in 15° steps, each `away` units from the start.
			Vector3 at = from + Quaternion.Euler(0, angle, 0) * Vector3.forward * away;
			// A line on layer 9 must be clear from the start point and, without near, from the
			// hero too.
			if (dungeon.TileIsValidSpawn(Dungeon_Control.Pos2Tile(at)) && !Physics.Linecast(from + Vector3.up / 2, at + Vector3.up / 2, 1 << 9)
				&& (near != null || !Physics.Linecast(hero + Vector3.up / 2, at + Vector3.up / 2, 1 << 9))
				&& (spot == null || near != null && Vector3.Distance(at, hero) > Vector3.Distance(spot.Value, hero)))
				spot = at;
		}
		// null when no direction gave a valid spot.
		return spot == null ? null : UnityEngine.Object.FindObjectOfType<Spawn_Control>().SpawnNewEnemy(spot.Value, Resources.Load<MonsterClass>("Data/Monster/" + monster), 1, quality, 1);
	}

	public static Game_Control Game() { return UnityEngine.Object.FindObjectOfType<Game_Control>(); }
}
