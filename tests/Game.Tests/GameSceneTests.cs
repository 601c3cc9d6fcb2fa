using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
	// A character saved in the hub, as GUI_GameSettings.SaveArcadeGame writes it.
	public static void Saved(string dir)
	{
		ArcadeData save = new ArcadeData { player_name = "Hero", player_lvl = 1, player_skillPointsAvaliable = 3, deflowered = true, gold = 50, bodyItem = new List<StoryData.ItemSave>(),
			inventoryItem = new List<List<StoryData.ItemSave>> { new List<StoryData.ItemSave>() }, skillLevel = new List<int>[3], skillPoints = new List<int>[3],
			tierLvl = new int[3], skillsEquip = Enumerable.Repeat(new Vector2Int(-99, -99), 5).ToArray() };
		for (int i = 0; i < 3; i++) { save.skillLevel[i] = new List<int>(new int[20]); save.skillPoints[i] = new List<int>(new int[20]); }
		FileIO.SaveArcadeGame(save);
	}
	public static Play Continue(bool keep = false)
	{
		Play play = (keep ? new Play(dataPath: Play.last.dataPath) : new Play(Saved)).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		for (int i = 0; i < 600 && !Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		return play;
	}
	public static Game_Control Game() { return Object.FindObjectOfType<Game_Control>(); }

	[Fact]
	public void ContinueLoadsTheHubWithTheHeroAndTheHud()
	{
		Play play = Continue();
		Assert.Equal("game", Engine.activeScene);
		Assert.Equal(eLevelType.hub, Game().dungeon.type);
		Assert.NotNull(Object.FindObjectOfType<Player_Control>());
		Assert.True(play.Shows("Village (Atrium)"));
	}

	[Fact]
	public void TheHubExitLeadsIntoAGeneratedDungeonWithEnemies()
	{
		Play play = Continue().TapWorld(16, 18).Run("seconds 2").TapWorld(16, 24).Run("seconds 2");
		Assert.True(play.Shows("Crypt 2 ?"));
		play.Run("press btContinue");
		for (int i = 0; i < 600 && !(Game().dungeon.type == eLevelType.standard && Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		Assert.Equal(eLevelType.standard, Game().dungeon.type);
		Assert.True(Object.FindObjectsOfType<Enemy_Control>().Length > 0);
	}
}
