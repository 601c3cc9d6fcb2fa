/*
 * Plays a new game through to the crypt's exit and past the end of the stage. It checks the reward
 * of gold plus an item dropped to the stash, then the shop, then the way back to the hub. The
 * analytics line is read from the log that Play collects through Engine.log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	[Fact]
	public void FinishingAStageRewardsGoldAndAnItemInTheStashThenTheShopLeadsBackToTheHub()
	{
		Play play = Play.NewGame("Runner", Play.Played).ToTheExit();
		Assert.True(play.Shows("Crypt 1 ?"));
		play.Run("press btContinue", "seconds 6");
		Assert.True(play.Shows("Your Rewards"));
		Assert.Contains(play.Screen(), t => t.StartsWith("Gold: +"));
		Assert.Contains(play.Screen(), t => t.EndsWith("(dropped to your stash)"));
		// The item dropped to the stash is of at most magic quality.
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
}
