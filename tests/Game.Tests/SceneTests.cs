using System.Linq;
using UnityEngine;
using Xunit;

// Issue 5, continued: the dungeon saved and restored at the last stage, camera panning, fog, weather and PVS, the HUD overlays.
public class SceneTests
{
	static TriggerClass Trigger(eTriggerType type) { return Object.FindObjectsOfType<TriggerClass>().First(t => t.type == type); }
	static Play Loaded(Play play, eLevelType type)
	{
		for (int i = 0; i < 600 && !(Play.Game()?.dungeon?.type == type && Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		return play;
	}
	static Play TapBody(Play play, Transform body)
	{
		Vector3 p = GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(body.position + Vector3.up);
		return play.Run("tap " + (int)p.x + " " + (int)p.y);
	}
	// A hub save of a hero at the last stage who has opened the hellgate.
	static void SavedAtTheLastStage(string dir)
	{
		Play.Saved(dir);
		ArcadeData save = FileIO.LoadArcadeGame("Hero");
		save.sgOpen = true;
		save.stageIndex = 1;
		FileIO.SaveArcadeGame(save);
	}

	// In hell the hero is set down near its exit, as StageTests does in a dungeon, and taps it.
	static Play ToTheExit(Play play)
	{
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		foreach (Enemy_Control e in dungeon.Sector.Where(s => s != null).SelectMany(s => s.ROOT.GetComponentsInChildren<Enemy_Control>(true)))
			Object.Destroy(e.gameObject);
		Player_Control hero = Object.FindObjectOfType<Player_Control>();
		TriggerClass exit = dungeon.Sector.Where(s => s != null).SelectMany(s => s.LOGIC.GetComponentsInChildren<TriggerClass>(true)).First(t => t.type == eTriggerType.arcadeExit);
		Vector2Int near = dungeon.GetEmptyTile(Dungeon_Control.Pos2Tile(exit.transform.position), 4);
		hero.transform.position = Dungeon_Control.Tile2Pos(near);
		hero.movement.sectorLast = hero.movement.sectorNow;
		hero.movement.sectorNow = dungeon.tileMap[near.x, near.y].sector;
		hero.transform.parent = dungeon.Sector[hero.movement.sectorNow].LOGIC.transform;
		dungeon.UpdateSectorOcclusion(hero.movement.sectorNow, hero.movement.sectorLast);
		play.Run("seconds 4");
		while (play.Shows("texOkButton")) play.Run("press texOkButton");
		return play.TapWorld(exit.transform.position.x, exit.transform.position.z).Run("seconds 4");
	}

	[Fact]
	public void AtTheLastStageTheHubIsSavedOnTheWayToHellAndRestoredOnTheWayBack()
	{
		Play play = new Play(SavedAtTheLastStage).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		Loaded(play, eLevelType.hub);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blind");     // the hub's exit is closed at the last stage
		play.TapWorld(24, 10).Run("seconds 4");
		Assert.True(Trigger(eTriggerType.breakable).activated);
		play.TapWorld(22, 18).Run("seconds 3");
		TapBody(play, Trigger(eTriggerType.hellgate).transform).Run("seconds 4", "press btContinue");
		Loaded(play, eLevelType.hell);
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		DungeonSave hub = Assert.Single(dungeon.dungeonSaveList);                            // the hub is saved on the way to hell
		Assert.Equal(eLevelType.hub, hub.dungeon.type);
		Assert.Contains(hub.Sector.Where(s => s != null).SelectMany(s => s.goLogicList), l => l.type == eLogicObject.breakable && l.used);
		ToTheExit(play).Run("press btContinue", "frames 10");
		Assert.Equal(2, dungeon.dungeonSaveList.Count);                                      // hell is saved on the way back
		Assert.Equal(eLevelType.hub, Play.Game().dungeon.type);
		Assert.True(Play.Game().dungeon.stats.loaded);                                       // and the hub restored, its barrel still broken
		Assert.True(Trigger(eTriggerType.breakable).activated);
		Assert.Same(hub.Sector, dungeon.Sector);
	}
}
