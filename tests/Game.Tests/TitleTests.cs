/*
 * Tests the title screen, with a data folder prepared for each test. It covers a first start, the
 * skip button for returning players, a new character that needs a free name, the continue list
 * sorted by score with its pin-ups, deleting a save by holding, and the mute and info buttons.
 * Save writes a minimal save, with only a name, level and score, for the list.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests
{
	static void Save(string name, int score)
	{
		FileIO.SaveArcadeGame(new ArcadeData { player_name = name, player_lvl = 3, score = score });
	}

	[Fact]
	public void ColdStartCreatesSettingsFliesTheIntroAndAgreeOpensTheSaveSlots()
	{
		// A cold start writes settings.igd. There is no skip button, because nothing has marked a
		// game as played.
		Play play = new Play().Run("seconds 2");
		Assert.True(File.Exists(play.Path("settings.igd")));
		Assert.Contains("> iap instantiated\n", play.Screen());
		Assert.DoesNotContain("texBtSkipIntro", play.Screen());
		play.Until("texMessage");
		Assert.DoesNotContain("texBtAgree", play.Screen());
		// The agree button appears only 3.5 seconds after the message.
		play.Run("seconds 3.5", "press texBtAgree");
		Assert.True(play.Shows("no SaveGames"));
	}

	[Fact]
	public void SkipAppearsOnceAGameHasBeenPlayed()
	{
		Play play = new Play(Play.Played);
		play.Run("seconds 4", "press texBtSkipIntro");
		Assert.Contains("texBtAgree", play.Run("seconds 3.5").Screen());
	}

	[Fact]
	public void NewCharacterNeedsAFreeNameAndWritesItsSave()
	{
		Play play = new Play(dir => Save("Taken", 10)).Until("texBtAgree").Run("press texBtAgree", "press newName");
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type Taken");
		play.Run("press texBtStartNew");
		// A name that already has a save is refused, and the field shows newName again.
		Assert.True(play.Shows("newName"));
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type Hero-12345678", "press texBtStartNew");
		// The name shown and saved is Hero1234: the hyphen is gone and it stops at eight
		// characters.
		Assert.True(play.Shows("Hero1234"));
		// A new character has no purgatory button; its save holds the Atrium difficulty.
		Assert.DoesNotContain("texBtPurgatory_OFF", play.Screen());
		play.Run("press texBtStart");
		Assert.True(File.Exists(play.Path("Hero1234.agd")));
		Assert.Equal(eGameDifficulty.Atrium, FileIO.LoadArcadeGame("Hero1234").difficulty);
		Assert.Contains(play.log, l => l.StartsWith("[Analytics] newGame"));
	}

	[Fact]
	public void ContinueListsTheSavesByScoreWithTheirPinUpsAndPlaysTheSelected()
	{
		Play play = new Play(dir =>
		{
			Play.Saved(dir);    // Hero, score 0
			Save("High", 900);
			Texture2D pinup = new Texture2D(512, 512);
			pinup.SetPixel(3, 4, Color.red);
			File.WriteAllBytes(Path.Combine(dir, "Hero_pinup.png"), pinup.EncodeToPNG());
		}).Until("texBtAgree").Run("press texBtAgree");
		string[] names = play.Screen().Where(t => t == "Hero" || t == "High").ToArray();
		// High, with 900, is listed before Hero, with 0; the selected save, High at first, is
		// drawn once more.
		Assert.Equal(new[] { "High", "Hero", "High" }, names);
		// Tapping the second row selects Hero, so Hero is now drawn twice.
		play.Run("tap 100 470");
		Assert.Equal(2, play.Screen().Count(t => t == "Hero"));
		play.Run("tap 1000 400");
		Assert.Contains(play.log, l => l.StartsWith("[Analytics] continueGame"));
		Assert.True(play.Loaded(eLevelType.hub).Run("frames 1").Shows("Village (Atrium)"));    // the hub and its HUD
		Assert.Equal("Hero", Play.Game().playerName);
		Assert.NotNull(Play.Hero());
	}

	[Fact]
	public void HoldingDeleteTwoSecondsRemovesTheSaveAndItsPinUp()
	{
		Play play = new Play(dir =>
		{
			Save("Gone", 5);
			File.WriteAllBytes(Path.Combine(dir, "Gone_pinup.png"), new Texture2D(512, 512).EncodeToPNG());
		}).Until("texBtAgree").Run("press texBtAgree");
		// A one-second hold keeps the save; a hold of 2.2 seconds removes it along with its
		// pin-up.
		play.Run("hold 1226 54 1");
		Assert.True(File.Exists(play.Path("Gone.agd")));
		play.Run("hold 1226 54 2.2");
		Assert.False(File.Exists(play.Path("Gone.agd")));
		Assert.False(File.Exists(play.Path("Gone_pinup.png")));
		Assert.True(play.Shows("no SaveGames"));
	}

	[Fact]
	public void MusicMutesAndTheInfoOverlayOpensAndCloses()
	{
		Play play = new Play().Until("texBtAgree").Run("press texBtAgree", "press texMuteAudio");
		Assert.True(play.Shows("texUnMuteAudio"));
		// The info overlay shows only while the press is held; releasing it closes the overlay.
		Input.Press(new Vector2(1240, 680));
		Program.Frames(2);
		Assert.True(play.Shows("texInfo"));
		Input.Release(new Vector2(1240, 680));
		Program.Frames(1);
		Assert.False(play.Shows("texInfo"));
	}
}
