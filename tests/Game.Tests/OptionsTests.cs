/*
 * Taps through the options window, exit-to-title and pause, then checks their effect on the
 * running game and on what FileIO reads back. Tab picks a tab by matching its name's eOptionsMenu
 * value to the index of a drawn texMarker. Mixer reads a parameter from the master audio mixer.
 * The last test writes, damages and deletes saves to show which file each load falls back to.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	/// <summary>
	/// The n-th drawn texMarker is taken for the tab whose enum value is n, so the markers must be
	/// drawn in eOptionsMenu order.
	/// </summary>
	static void Tab(Play play, string name) { play.TapRect(GUI.drawn.Where(c => c.text == "texMarker").ElementAt((int)System.Enum.Parse<eOptionsMenu>(name)).rect); }
	/// <summary>
	/// Values come back in decibels: muting reads -80.
	/// </summary>
	static float Mixer(string name) { Play.Game().mixerMaster.audioMixer.GetFloat(name, out float v); return v; }

	[Fact]
	public void TheMenuButtonOpensTheOptionsWhoseChangesTakeEffectAndAreSavedOnClose()
	{
		Play play = Play.NewGame().TapObject("MenuButton");
		GUI_GameSettings options = Object.FindObjectOfType<GUI_GameSettings>();
		Assert.True(options.guiActive);
		Assert.False(play.Shows("Score"));         // the score overlay gives way to the window
		Assert.True(play.Shows("Minimap") && play.Shows("Auto Heal") && play.Shows("Show Hints"));
		// Index 0 both times: once the first box is ticked it is no longer drawn as
		// texCheckBoxOff, so the second tap reaches the next box.
		play.TapRect(Play.RectOf("texCheckBoxOff", 0));     // auto heal on
		play.TapRect(Play.RectOf("texCheckBoxOff", 0));     // auto open chests on

		Tab(play, "Audio");
		Assert.True(play.Shows("Master") && play.Shows("Action"));
		// The bar value maps as value * 100 - 80, so the starting 0.67 reads -13 dB, checked to
		// three decimals.
		Assert.Equal(0.67f * 100f - 80f, Mixer("VolumeMaster"), 3);
		Rect music = Play.RectOf("texButtonMuteOff", 1);
		play.TapRect(music);
		Assert.Equal(-80f, Mixer("VolumeMusic"));
		// Once muted, the music button is drawn as texButtonMuteOn in the very same rect.
		Assert.Equal(music, Play.RectOf("texButtonMuteOn"));
		Rect master = GUI.drawn.First(c => c.text == "texBarFrame").rect;
		play.TapRect(master);                    // the middle of the master bar: half volume
		// Half the bar gives 0.5 * 100 - 80 = -30 dB, checked to whole decibels.
		Assert.Equal(-30f, Mixer("VolumeMaster"), 0);
		Assert.Contains(options.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip == options.testClip[1]);    // the demo clips

		Tab(play, "Video");
		Assert.True(play.Shows("Graphics Quality") && play.Shows("Fog"));
		// Passing true includes inactive objects, so the asserts below reach every fog and weather
		// component, not only the enabled ones.
		Component[] fogAndWeather = Object.FindObjectsOfType<Fog_Control>(true).Concat<Component>(Object.FindObjectsOfType<Particle_Control>(true)).ToArray();
		Assert.Contains(fogAndWeather, c => c is Fog_Control);
		Assert.Contains(fogAndWeather, c => c is Particle_Control);
		void Switch(params string[] labels)
		{
			foreach (string label in labels)
			{
				Rect line = GUI.drawn.Last(c => c.text == label).rect;
				// A label's switch is the rightmost button on the label's row that lies left of
				// it. The last drawn label is used so the latest frame is read.
				play.TapRect(GUI.drawn.Where(c => c.kind == "button" && c.rect.y == line.y && c.rect.x < line.x).OrderBy(c => c.rect.x).Last().rect);
			}
		}
		Switch("Fog", "Weather Effects", "show FPS in Game");
		Assert.All(fogAndWeather, c => Assert.False(c.gameObject.activeSelf));    // in every sector, the culled ones too
		// With fog off, the ambient light takes ambientColorLight.
		Assert.Equal(Play.Game().ambientColorLight, Play.Game().ambientLight.color);
		Switch("Fog", "Weather Effects");
		Assert.All(fogAndWeather, c => Assert.True(c.gameObject.activeSelf));

		play.Run("press texButtonCancel");
		Assert.False(options.guiActive);
		// Frames are advanced until a frame rate has been counted, for at most 3000 frames.
		for (int i = 0; i < 3000 && Play.Game().lastFpsCount == 0; i++) Program.Frames(1);  // counted over a fifth of a real second
		// One more frame lets the HUD draw the counted FPS, which appears because show FPS was
		// switched on.
		Assert.True(play.Run("frames 1").Shows(Play.Game().lastFpsCount.ToString()) && Play.Game().lastFpsCount > 0 && play.Shows("Score"));
		Assert.DoesNotContain(options.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && options.testClip.Contains(a.clip));
		Assert.True(Play.Hero().AI.autoHealActive && Play.Hero().AI.autoOpenChests);
		GameSettings saved = FileIO.LoadGameSettings();
		Assert.True(saved.autoheal && saved.autoOpenChests && saved.audioMute[(int)eAudioMixerType.Music]);
		Assert.True(saved.showFps && saved.showFogMesh);
		// The half-volume tap is saved on the bar's 0 to 1 scale as 0.5, not as -30 dB.
		Assert.Equal(0.5f, saved.audioVolume[(int)eAudioMixerType.Master], 1);
		Assert.True(File.Exists(play.Path("settings.bak")));
	}

	[Fact]
	public void ExitToTitleInTheHubSavesThePinupAndTheHeroAndSkipsTheIntro()
	{
		Play play = Play.Continue();
		Play.Inventory().gold = 321;
		// Escape opens the menu, and texButtonExit leads back to the startGame scene.
		play.Run("key Escape", "press texButtonExit", "seconds 2");
		Assert.Equal("startGame", Engine.activeScene);
		Assert.True(File.Exists(play.Path("Hero_pinup.png")));
		Assert.Equal(321, FileIO.LoadArcadeGame("Hero").gold);
		Assert.Equal("Hero", FileIO.LoadGameSettings().lastGamePlayed);
		Assert.True(play.Shows("PLAY") && play.Shows("Hero"));
		// The title shows the last hero ready to play without the texBtAgree screen.
		Assert.False(play.Shows("texBtAgree"));
	}

	[Fact]
	public void ExitToTitleInADungeonDropsWhatWasNotSavedInTheHub()
	{
		Play play = Play.Continue().ToTheCrypt();
		Play.Inventory().gold = 999;
		play.Run("key Escape", "press texButtonExit", "seconds 2");
		Assert.Equal("startGame", Engine.activeScene);
		// The loaded gold is the 50 from the hub save, not the 999 set in the crypt.
		Assert.Equal(50, FileIO.LoadArcadeGame("Hero").gold);
	}

	[Fact]
	public void ThePauseSavesTheHeroTheStashAndTheSettingsAndContinueRestoresThem()
	{
		Play.Continue();
		Game_Control game = Play.Game();
		GUI_Inventory inventory = Play.Inventory();
		item_control items = Play.Items();
		Player_Control hero = Play.Hero();
		ItemClass bow = items.GetItem(eItemType.ranged, eItemQuality.lowQ, 1, eWeaponType.bow, true, 0, false);
		inventory.body[(int)eInvBodyItem.ranged] = bow;
		inventory.bag[0][3] = items.GetItem(eItemType.potion, eItemQuality.lowQ, 1, eWeaponType.all, false, 0, false);
		ItemClass mace = items.GetItem(eItemType.melee, eItemQuality.lowQ, 1, eWeaponType.mace, false, 0, false);
		// Both stash slots hold the same item, and only slot 7 is checked after the reload.
		Object.FindObjectOfType<GUI_stash>().bag[0][7] = Object.FindObjectOfType<GUI_stash>().bag[0][12] = mace;    // a big item fills two slots
		inventory.gold = 1234;
		hero.statPoints.str = 7;
		Object.FindObjectOfType<GUI_Skilltree>().skills[0][1].lvl = 2;
		game.arcade.score = 99;
		game.arcade.difficulty = eGameDifficulty.Purgatory;
		game.gameSettings.minimapValue = 0.25f;
		// Pausing writes each save together with its .bak copy, which the loop checks file by
		// file.
		Engine.SendToAll("OnApplicationPause", true);
		foreach (string f in new[] { "Hero.agd", "Hero.bak", "Stash.igd", "Stash.bak", "settings.igd", "settings.bak" })
			Assert.True(File.Exists(Play.last.Path(f)), f);

		Play.Continue(keep: true);
		inventory = Play.Inventory();
		Assert.Equal(1234, inventory.gold);
		// The items are read back from the saves, so they are compared by nameID, type and weapon
		// type rather than by reference.
		Assert.Equal(bow.nameID, inventory.body[(int)eInvBodyItem.ranged].nameID);
		Assert.Equal(eItemType.potion, inventory.bag[0][3].type);
		Assert.Equal(eWeaponType.mace, Object.FindObjectOfType<GUI_stash>().bag[0][7].wType);
		Assert.Equal(7, Play.Hero().statPoints.str);
		Assert.Equal(2, Object.FindObjectOfType<GUI_Skilltree>().skills[0][1].lvl);
		Assert.Equal(99, Play.Game().arcade.score);
		// The restored score must also be drawn on the next frame.
		Assert.True(Play.last.Run("frames 1").Shows("99"));
		Assert.Equal(eGameDifficulty.Purgatory, Play.Game().arcade.difficulty);
		Assert.Equal(0.25f, Play.Game().gameSettings.minimapValue);
	}

	[Fact]
	public void ADamagedSaveFallsBackToItsBackup()
	{
		Play play = new Play(Play.Saved);
		// Two stash saves are made, of one item and then of two. The single item loaded after
		// Stash.igd is damaged shows that the backup holds the earlier save.
		FileIO.SaveStash(new StoryData { inventoryItem = new() { new() } });
		FileIO.SaveStash(new StoryData { inventoryItem = new() { new(), new() } });
		ArcadeData hero = FileIO.LoadArcadeGame("Hero");
		hero.gold = 70;
		FileIO.SaveArcadeGame(hero);
		File.WriteAllText(play.Path("Hero.agd"), "damaged");
		File.WriteAllText(play.Path("Stash.igd"), "damaged");
		// The backup keeps the save before the last one, so the 70 is lost and the earlier 50
		// comes back.
		Assert.Equal(50, FileIO.LoadArcadeGame("Hero").gold);
		Assert.Single(FileIO.LoadStash().inventoryItem);
		File.WriteAllText(play.Path("Hero.bak"), "damaged");
		// With both the save and its backup damaged, the load gives null.
		Assert.Null(FileIO.LoadArcadeGame("Hero"));
		File.Delete(play.Path("Hero.agd"));
		File.Delete(play.Path("Hero.bak"));
		// With neither file present, the load gives null as well.
		Assert.Null(FileIO.LoadArcadeGame("Hero"));
	}
}
