using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
	[Fact]
	public void ContinueLoadsTheHubWithTheHeroAndTheHud()
	{
		Play play = Play.Continue();
		Assert.Equal("game", Engine.activeScene);
		Assert.Equal(eLevelType.hub, Play.Game().dungeon.type);
		Assert.NotNull(Object.FindObjectOfType<Player_Control>());
		Assert.True(play.Shows("Village (Atrium)"));
	}

	[Fact]
	public void TheHubExitLeadsIntoAGeneratedDungeonWithEnemies()
	{
		Play play = Play.Continue().TapWorld(16, 18).Run("seconds 2").TapWorld(16, 24).Run("seconds 2");
		Assert.True(play.Shows("Crypt 2 ?"));
		play.Run("press btContinue");
		for (int i = 0; i < 600 && !(Play.Game().dungeon.type == eLevelType.standard && Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		Assert.Equal(eLevelType.standard, Play.Game().dungeon.type);
		Assert.True(Object.FindObjectsOfType<Enemy_Control>().Length > 0);
	}

	[Fact]
	public void ANewGameStartsInAGeneratedDungeonWithTheStarterItems()
	{
		Play play = new Play().Until("texBtAgree").Run("press texBtAgree", "press newName");
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type Newbie", "press texBtStartNew", "press texBtStart", "frames 5");
		for (int i = 0; i < 600 && !Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		Assert.Equal(eLevelType.standard, Play.Game().dungeon.type);
		ItemClass[] body = Object.FindObjectOfType<GUI_Inventory>().body;
		Assert.Equal(eWeaponType.bow, body[(int)eInvBodyItem.ranged].wType);
		Assert.Equal(eWeaponType.mace, body[(int)eInvBodyItem.melee].wType);
		Assert.NotNull(body[(int)eInvBodyItem.potion]);
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		Assert.Contains(dungeon.Sector, s => s != null);
		Assert.True(Object.FindObjectsOfType<Enemy_Control>().Length > 0);
	}
}
