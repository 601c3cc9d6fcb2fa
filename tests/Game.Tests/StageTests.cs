using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	static TriggerClass Trigger(eTriggerType type) { return Object.FindObjectsOfType<TriggerClass>().First(t => t.type == type); }
	[Fact]
	public void FinishingAStageRewardsGoldAndAnItemInTheStashThenTheShopLeadsBackToTheHub()
	{
		Play play = Play.NewGame("Runner", Play.Played).ToTheExit();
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
		play.Loaded(eLevelType.hub);
		Assert.Equal(eLevelType.hub, Play.Game().dungeon.type);
		Assert.Contains(play.log, l => l.StartsWith("[Analytics] stageCompleted"));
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

	[Fact]
	public void AtTheLastStageTheHubIsSavedOnTheWayToHellAndRestoredOnTheWayBack()
	{
		Play play = new Play(SavedAtTheLastStage).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		play.Loaded(eLevelType.hub);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blind");     // the hub's exit is closed at the last stage
		play.TapWorld(24, 10).Run("seconds 4");
		Assert.True(Trigger(eTriggerType.breakable).activated);
		play.TapWorld(22, 18).Run("seconds 3");
		play.TapBody(Trigger(eTriggerType.hellgate).transform).Run("seconds 4", "press btContinue");
		play.Loaded(eLevelType.hell);
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		DungeonSave hub = Assert.Single(dungeon.dungeonSaveList);                            // the hub is saved on the way to hell
		Assert.Equal(eLevelType.hub, hub.dungeon.type);
		Assert.Contains(hub.Sector.Where(s => s != null).SelectMany(s => s.goLogicList), l => l.type == eLogicObject.breakable && l.used);
		play.ToTheExit().Run("press btContinue");
		play.Loaded(eLevelType.hub);
		Assert.Equal(2, dungeon.dungeonSaveList.Count);                                      // hell is saved on the way back
		Assert.Equal(eLevelType.hub, Play.Game().dungeon.type);
		Assert.True(Play.Game().dungeon.stats.loaded);                                       // and the hub restored, its barrel still broken
		Assert.True(Trigger(eTriggerType.breakable).activated);
		Assert.Same(hub.Sector, dungeon.Sector);
		Assert.True(Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay);                    // with the hero in it
	}
}
