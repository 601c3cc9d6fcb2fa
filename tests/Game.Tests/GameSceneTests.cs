/*
 * Integration tests that drive the game through Play and then check the scene objects it creates.
 * The hub exit leads into a generated crypt, and a new game starts with its starter gear in the
 * hero's hand and holster slots. Fresh dungeons get different layouts, the camera and minimap
 * follow the hero, and sectors are shown or culled as he walks. Each test first starts or
 * continues a game, then runs frames or seconds of play and reads scene state through
 * FindObjectOfType.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
	[Fact]
	public void TheHubExitLeadsIntoAGeneratedDungeonWithEnemies()
	{
		// Two floor taps, each followed by two seconds of play, walk the hero to the hub exit, and
		// its prompt then names the next crypt with a question mark.
		Play play = Play.Continue().TapWorld(16, 18).Run("seconds 2").TapWorld(16, 24).Run("seconds 2");
		Assert.True(play.Shows("Crypt 2 ?"));
		// Once the level is loaded, a frame later the bracketed sector name replaces the question
		// mark, and the stage index reads 1 for crypt 2.
		play.Run("press btContinue").Loaded(eLevelType.standard);
		Assert.Equal(1, Play.Game().arcade.stageIndex);
		Assert.True(play.Run("frames 1").Shows("Crypt 2 (Atrium)"));
		Assert.True(Object.FindObjectsOfType<Enemy_Control>().Length > 0);
		// Entering the dungeon must also have written the hero's pinup image into the play's
		// folder.
		Assert.True(System.IO.File.Exists(play.Path("Hero_pinup.png")));
	}

	[Fact]
	public void ANewGameStartsInAGeneratedDungeonWithTheStarterItems()
	{
		Play play = Play.NewGame("Newbie");
		Assert.Equal(eLevelType.standard, Play.Game().dungeon.type);
		ItemClass[] body = Play.Inventory().body;
		Assert.Equal(eWeaponType.bow, body[(int)eInvBodyItem.ranged].wType);
		Assert.Equal(eWeaponType.mace, body[(int)eInvBodyItem.melee].wType);
		Assert.NotNull(body[(int)eInvBodyItem.potion]);
		// their models in the hero's hand and holster slots
		Player_Control hero = Play.Hero();
		// A log line saying no GameObject was found would mean an equipment model could not be
		// placed, so the slot check below would not be reliable.
		Assert.DoesNotContain(play.log, l => l.Contains("no GameObject found"));
		// The child names of the four slots are joined in the order melee hand, melee holster, bow
		// hand and bow holster, so each slot must hold exactly the one named model.
		Assert.Equal("equip.melee_mace_01 holster.melee_mace_01 equip.ranged_bow_01 holster.ranged_bow_01", string.Join(" ",
			new[] { hero.handWeapon[(int)eEquipType.oneHand], hero.holsterWeapon[(int)eEquipType.oneHand], hero.handWeapon[(int)eEquipType.bow], hero.holsterWeapon[(int)eEquipType.bow] }.SelectMany(slot => slot.transform.Cast<Transform>()).Select(t => t.name)));
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		Assert.Contains(dungeon.Sector, s => s != null);
		Assert.True(Object.FindObjectsOfType<Enemy_Control>().Length > 0);
	}

	static string Layout()
	{
		// Each sector becomes function:lastPathSegment@yaw, and empty cells become "-". For
		// example, a start sector with path "Sectors/Room3" turned 90 degrees gives
		// "start:Room3@90".
		return string.Join(" ", Object.FindObjectOfType<Dungeon_Control>().Sector.Select(s => s == null ? "-" : s.sectorFunction + ":" + s.sectorPath.Substring(s.sectorPath.LastIndexOf('/') + 1) + "@" + s.ROOT.transform.eulerAngles.y));
	}

	[Fact]
	public void EachNewDungeonIsLaidOutAnewFromStartToGoal()
	{
		// A 3x3 blueprint has few layouts, so new games are played until one differs from the first.
		List<string> layouts = new List<string>();
		// The loop stops after ten games or as soon as two different layout strings have been
		// seen, whichever comes first.
		for (int i = 0; i < 10 && layouts.Distinct().Count() < 2; i++) { Play.NewGame("Maze" + i); layouts.Add(Layout()); }
		Assert.All(layouts, l => Assert.True(l.Contains("start:") && l.Contains("goal:")));
		// This fails if all ten games produced the same layout.
		Assert.Equal(2, layouts.Distinct().Count());
	}

	[Fact]
	public void TheCameraFollowsTheHeroAndTheMinimapShowsTheDungeonAroundHim()
	{
		Play play = Play.NewGame("Scout");
		Player_Control hero = Play.Hero();
		CameraMovement cam = Object.FindObjectOfType<CameraMovement>();
		MinimapControl minimap = Object.FindObjectOfType<MinimapControl>();
		// The camera-to-hero offset is taken before the walk and must be restored within 0.5 once
		// the hero stands again.
		Vector3 offset = cam.transform.position - hero.transform.position;
		Vector2 mapOffset = minimap.GetComponent<Renderer>().material.mainTextureOffset;
		Color[] map = minimap.texMinimap.GetPixels();
		Assert.Contains(map, c => c == minimap.colorWall);
		Assert.Contains(map, c => c == minimap.colorEmpty);
		Play.EnemiesAsleep();  // no fight keeps him from walking
		Vector3 start = hero.transform.position;
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		Vector3 to = start;
		// The search range grows from 2 until the tile lies at least 2 units from the start and 3
		// or more from every enemy.
		for (int range = 2; Vector3.Distance(start, to) < 2 || Object.FindObjectsOfType<Enemy_Control>().Any(e => Vector3.Distance(e.transform.position, to) < 3); range++)  // a tap by an enemy's body attacks it
			to = Dungeon_Control.Tile2Pos(dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(start + new Vector3(3, 0, 3)), range));
		play.TapWorld(to.x, to.z).Run("seconds 2");
		Assert.True(Vector3.Distance(start, hero.transform.position) > 1);
		for (int i = 0; i < 300 && hero.AI.state == ePlayerState.walk; i++) Program.Frames(1);  // the camera trails a walking hero: it is checked once he stands
		play.Run("seconds 1");
		Assert.True(Vector3.Distance(offset, cam.transform.position - hero.transform.position) < 0.5f);
		// The minimap's texture offset must have scrolled with the hero.
		Assert.NotEqual(mapOffset, minimap.GetComponent<Renderer>().material.mainTextureOffset);

		// By the walls of a sector's corner the camera tilts down onto the hero, and back up in the open.
		Vector3 centre = dungeon.Sector[hero.movement.sectorNow].ROOT.transform.position;
		// An offset of -14, -14 from the sector centre lands near a corner, and GetEmptyTile picks
		// a free tile close to it.
		hero.transform.position = Dungeon_Control.Tile2Pos(dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(centre + new Vector3(-14, 0, -14)), 2));
		play.Run("seconds 2");
		// Euler angles read 0 to 360, so 345 to 360 is one band of pitch, and the open-floor check
		// below expects 334 to 335.
		Assert.InRange(cam.transform.eulerAngles.x, 345f, 360f);
		hero.transform.position = Dungeon_Control.Tile2Pos(dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(centre), 2));
		play.Run("seconds 3");
		Assert.InRange(cam.transform.eulerAngles.x, 334f, 335f);
	}

	// The sectors that the hero's sector can see (its PVS) are shown, the others culled.
	static void ShownAsSeenFrom(Dungeon_Control dungeon, int sector)
	{
		// Empty cells are skipped. Every real sector must be active exactly when it is in the PVS
		// of the given sector.
		for (int i = 0; i < dungeon.Sector.Length; i++)
			if (dungeon.Sector[i] != null) Assert.Equal(dungeon.Sector[sector].PVS.Contains(i), dungeon.Sector[i].ROOT.activeInHierarchy);
	}

	[Fact]
	public void SectorsOutOfViewAreCulledAsTheHeroWalksFromSectorToSector()
	{
		Play play = Play.NewGame("Walker");
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		Player_Control hero = Play.Hero();
		int first = hero.movement.sectorNow;
		ShownAsSeenFrom(dungeon, first);
		// Without one hidden sector the culling check above would pass even if nothing were
		// culled.
		Assert.Contains(dungeon.Sector, s => s != null && !s.ROOT.activeInHierarchy);
		Play.EnemiesAsleep();
		// First throws if the PVS holds only the hero's own sector.
		int next = dungeon.Sector[first].PVS.First(i => i != first);
		Vector3 centre = dungeon.Sector[next].ROOT.transform.position;
		hero.transform.position = Dungeon_Control.Tile2Pos(dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(centre), 2));
		Vector3 to = Dungeon_Control.Tile2Pos(dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(centre + new Vector3(3, 0, 3)), 2));
		// Each press closes one OK button. The loop repeats while one is still shown, so the tap
		// that follows reaches the floor.
		for (play.Run("seconds 1"); play.Shows("texOkButton"); ) play.Run("press texOkButton");     // the welcome hint
		play.TapWorld(to.x, to.z).Run("seconds 2");
		// The hero must now count as standing in the next sector, and the visibility must switch
		// to what that sector sees.
		Assert.Equal(next, hero.movement.sectorNow);
		ShownAsSeenFrom(dungeon, next);
	}
}
