using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	static Play Loaded(Play play, eLevelType type)
	{
		for (int i = 0; i < 600 && !(Play.Game()?.dungeon?.type == type && Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		return play;
	}
	// Without its enemies (fighting is tested elsewhere) the hero is set down near the level's exit, as the walk there
	// would leave him (walking is tested elsewhere), and taps it.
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
	public void FinishingAStageRewardsGoldAndAnItemInTheStashThenTheShopLeadsBackToTheHub()
	{
		Play play = ToTheExit(Play.NewGame("Runner", Play.Played));
		Assert.True(play.Shows("Crypt 1 ?"));
		play.Run("press btContinue", "seconds 6");
		Assert.Contains(play.log, l => l.Contains("interstitial shown"));
		Assert.True(play.Shows("Your Rewards"));
		Assert.Contains(play.Screen(), t => t.StartsWith("Gold: +"));
		Assert.Contains(play.Screen(), t => t.EndsWith("(dropped to your stash)"));
		Assert.Contains(Object.FindObjectOfType<GUI_stash>().bag.SelectMany(b => b), i => i != null && i.quality <= eItemQuality.magic);
		play.Run("press texBtContinue", "seconds 3");
		Assert.True(play.Shows("Raise Your LevelCap"));
		play.Run("seconds 6", "press texBtClose", "seconds 3");
		Assert.True(play.Shows("Continue to next dungeon"));
		play.Run("press texBtContinue");
		Loaded(play, eLevelType.hub);
		Assert.Equal(eLevelType.hub, Play.Game().dungeon.type);
		Assert.Contains(play.log, l => l.StartsWith("[Analytics] stageCompleted"));
	}
}
