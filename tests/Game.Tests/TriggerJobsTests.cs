using System.Linq;
using UnityEngine;
using Xunit;

// Issue 8, continued: doors, auto-open, the monster shrine, quest triggers, the crafter, the hellgate, exits and trigger visuals.
public class TriggerJobsTests
{
	static TriggerClass Trigger(eTriggerType type) { return Object.FindObjectsOfType<TriggerClass>().First(t => t.type == type); }
	static Player_Control Hero() { return Object.FindObjectOfType<Player_Control>(); }
	static bool Playing(string clip) { return Play.Game().GetComponentsInChildren<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip); }
	// A hub save of a hero who has opened the hellgate (GUI_crafting sets sgOpen).
	static void SavedWithHellgateOpen(string dir)
	{
		Play.Saved(dir);
		ArcadeData save = FileIO.LoadArcadeGame("Hero");
		save.sgOpen = true;
		FileIO.SaveArcadeGame(save);
	}

	// A hub save of a player who has turned both auto-open settings on.
	static void SavedAutoOpen(string dir)
	{
		Play.Played(dir);
		Play.Saved(dir);
		GameSettings settings = FileIO.LoadGameSettings();
		settings.autoOpenChests = settings.autoOpenShrines = true;
		FileIO.SaveGameSettings(settings);
	}

	[Fact]
	public void TheStashDoorOpensAsTheHeroWalksOverItAndClosesFiveSecondsAfterHeLeaves()
	{
		Play play = Play.Continue();
		TriggerClass stash = Trigger(eTriggerType.stash);
		Transform door = stash.transform.Find("door");
		play.TapWorld(8, 12).Run("seconds 3").TapWorld(8, 21).Run("seconds 1");
		Assert.True(stash.open);
		Assert.True(door.GetComponent<ParticleSystem>().isPlaying && door.GetComponent<AudioSource>().isPlaying);
		Assert.False(Play.Game().guiInfo[(int)eGuiMode.stash].on);
		play.Run("seconds 3");
		Assert.True(stash.open);
		play.Run("seconds 3");
		Assert.False(stash.open);
		Assert.False(door.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void WithAutoOpenOffWalkingOverAChestOnlyOpensItsLid()
	{
		Play play = Play.Continue();
		TriggerClass chest = Trigger(eTriggerType.chest);
		play.TapWorld(10, 18).Run("seconds 3").TapWorld(11, 28).Run("seconds 4");   // across the chest, with the floor beyond it in view
		Assert.True(chest.open);
		Assert.False(chest.activated);
		Assert.Equal(0, Play.Game().dungeon.stats.openedChests);
	}

	[Fact]
	public void TalkingToTheCrafterSaysHelloAndOpensTheCraftingWindow()
	{
		Play play = Play.Continue();
		NPC crafter = Object.FindObjectsOfType<NPC>().First(n => n.npcFunction == eNPCFunction.crafter);
		play.TapWorld(26, 20).Run("seconds 4");
		play.TapBody(crafter.transform).Run("seconds 4");
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.crafting].on && Play.Game().guiInfo[(int)eGuiMode.inventory].on);
		Assert.True(Playing("helloCrafter"));
		Assert.True(play.Shows("texCraftAll"));
	}

	[Fact]
	public void OnceItIsOpenTheHellgateLeadsToHell()
	{
		Play play = new Play(SavedWithHellgateOpen).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		for (int i = 0; i < 600 && !Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		TriggerClass gate = Trigger(eTriggerType.hellgate);
		Material portal = gate.transform.Find("portal/body").GetComponent<Renderer>().material;
		Vector2 frame = portal.mainTextureOffset;
		Assert.Equal(new Vector2(0.25f, 0.25f), portal.mainTextureScale);
		play.TapWorld(22, 18).Run("seconds 3");
		Assert.NotEqual(frame, portal.mainTextureOffset);    // the portal's texture sheet runs
		play.TapBody(gate.transform).Run("seconds 4");
		Assert.True(play.Shows("Dark Pit ?"));
		play.Run("press btContinue");
		for (int i = 0; i < 600 && !(Play.Game().dungeon.type == eLevelType.hell && Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		Assert.Equal(eLevelType.hell, Play.Game().dungeon.type);
	}

	[Fact]
	public void AClosedHellgateIgnoresATap()
	{
		Play play = Play.Continue();
		Vector3 start = Hero().transform.position;
		play.TapBody(Trigger(eTriggerType.hellgate).transform).Run("seconds 4");
		Assert.Equal(start, Hero().transform.position);
		Assert.False(play.Shows("Dark Pit ?"));
	}

	[Fact]
	public void WithAutoOpenOnWalkingOverAChestOrAShrineOpensIt()
	{
		Play play = new Play(SavedAutoOpen).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");
		for (int i = 0; i < 600 && !Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		Assert.True(Hero().AI.autoOpenChests && Hero().AI.autoOpenShrines);
		TriggerClass chest = Trigger(eTriggerType.chest);
		play.TapWorld(10, 18).Run("seconds 3").TapWorld(11, 28).Run("seconds 4");   // across the chest, with the floor beyond it in view
		Assert.True(chest.activated);
		Assert.Equal(1, Play.Game().dungeon.stats.openedChests);
		Assert.NotEmpty(Object.FindObjectOfType<floorLoot>().floorItems);
		play.TapWorld(20, 16).Run("seconds 6").TapWorld(28, 16).Run("seconds 4");
		Assert.True(Trigger(eTriggerType.shrine).activated);
		Assert.Equal(1, Play.Game().dungeon.stats.usedShrines);
	}

	[Fact]
	public void TheMonsterShrineInHellRaisesChampionsAndARare()
	{
		Play play = new Play(dir => { Play.Played(dir); SavedWithHellgateOpen(dir); }).Until("texBtAgree").Run("press texBtAgree", "tap 1000 400", "frames 5");   // autofight off
		for (int i = 0; i < 600 && !Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		play.TapWorld(22, 18).Run("seconds 3");
		play.TapBody(Trigger(eTriggerType.hellgate).transform).Run("seconds 4", "press btContinue");
		for (int i = 0; i < 600 && !(Play.Game().dungeon.type == eLevelType.hell && Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay); i++) Program.Frames(1);
		play.ToTheTrigger(eTriggerType.shrine);
		TriggerClass shrine = Trigger(eTriggerType.shrine);
		Assert.Equal(eShrineType.monster, shrine.shrineType);
		Assert.True(play.Run("frames 2").Shows("Don't go looking for trouble"));
		play.Run("seconds 2");
		Enemy_Control[] raised = Object.FindObjectsOfType<Enemy_Control>().Where(e => e.quality == eEnemyQualityType.champion || e.quality == eEnemyQualityType.rare).ToArray();
		Assert.InRange(raised.Length, 4, 5);
		Assert.Single(raised, e => e.quality == eEnemyQualityType.rare);
	}
}
