/*
 * Each test continues the saved hero in the hub, or goes on from there to hell, and drives
 * triggers by tapping floor tiles, bodies and GUI buttons. It then checks the triggers' open and
 * activated flags, the dungeon stats, GUI windows, playing sounds and loaded levels. The tiles
 * given to TapWorld are fixed spots in the hub level that these tests rely on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Doors, auto-open, the monster shrine, quest triggers, the crafter, the hellgate, exits and trigger visuals.
public class TriggerJobsTests
{
	/// <summary>
	/// True if any AudioSource under the Game_Control is playing a clip of that name; sources with
	/// no clip are skipped.
	/// </summary>
	static bool Playing(string clip) { return Play.Game().GetComponentsInChildren<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip); }

	[Fact]
	public void TheStashDoorOpensAsTheHeroWalksOverItAndClosesFiveSecondsAfterHeLeaves()
	{
		Play play = Play.Continue();
		TriggerClass stash = Play.Trigger(eTriggerType.stash);
		Transform door = stash.transform.Find("door");
		// The second walk leads across the stash door.
		play.TapWorld(8, 12).Run("seconds 3").TapWorld(8, 21).Run("seconds 1");
		Assert.True(stash.open);
		Assert.True(door.GetComponent<ParticleSystem>().isPlaying && door.GetComponent<AudioSource>().isPlaying);
		// Walking over the door opens it without opening the stash window.
		Assert.False(Play.Game().guiInfo[(int)eGuiMode.stash].on);
		play.Run("seconds 3");
		// About three seconds after he steps over, the door is still open.
		Assert.True(stash.open);
		play.Run("seconds 3");
		// Six seconds after, it has closed, so the five-second delay falls between the two checks.
		Assert.False(stash.open);
		Assert.False(door.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void WithAutoOpenOffWalkingOverAChestOnlyOpensItsLid()
	{
		Play play = Play.Continue();
		TriggerClass chest = Play.Trigger(eTriggerType.chest);
		play.TapWorld(10, 18).Run("seconds 3").TapWorld(11, 28).Run("seconds 4");   // across the chest, with the floor beyond it in view
		Assert.True(chest.open);
		// With auto-open off, only the lid opens: the trigger is not activated and openedChests
		// stays 0.
		Assert.False(chest.activated);
		Assert.Equal(0, Play.Game().dungeon.stats.openedChests);
	}

	[Fact]
	public void TalkingToTheCrafterSaysHelloAndOpensTheCraftingWindow()
	{
		Play play = Play.Continue();
		NPC crafter = Play.Npc("Crafter");
		play.TapWorld(26, 20).Run("seconds 4");
		play.TapBody(crafter.transform).Run("seconds 4");
		// Talking to the crafter opens the crafting window together with the inventory.
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.crafting].on && Play.Game().guiInfo[(int)eGuiMode.inventory].on);
		Assert.True(Playing("helloCrafter"));
		Assert.True(play.Shows("texCraftAll"));
	}

	// A magic ring of Fortune (the findMagic suffix) as the game saves it, twice in the bag of a hero at the last stage.
	[Fact]
	public void AtTheLastStageCraftingAMagicFindItemOpensTheHellgateToDarkPitAndTheHubWaitsMeanwhile()
	{
		// The ring's property takes its mod type and modes from the first property of the suffix,
		// with a value of 20.
		PropertyClass find = Resources.Load<AffixClass>("Data/Affix/Suffix/ofFortune").prop[0];
		StoryData.ItemSave ring = new StoryData.ItemSave { nameID = "Ring", strSuffix = "of Fortune", iconTexturePath = "icons/items/ring_01", identified = true, qLvl = 1, type = eItemType.ring,
			quality = eItemQuality.magic, component = new(), property = new() { new PropertyClassNew { value = 20, modType = find.modType, execMode = find.execMode, totalComponent = find.totalComponent } } };
		// A stageIndex of 1 places the hero at the last stage. The second ring is a copy given
		// itemIndex 1.
		Play play = Play.Continue(Play.Edit(s => { s.stageIndex = 1; s.inventoryItem[0].AddRange(new[] { ring, ring with { itemIndex = 1 } }); }));
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Blind");     // the hub's exit is closed at the last stage
		play.TapWorld(24, 10).Run("seconds 4");
		Assert.True(Play.Trigger(eTriggerType.breakable).activated);
		SwitchObjects gate = Object.FindObjectOfType<SwitchObjects>();
		// Before crafting, the gate shows its off object.
		Assert.False(gate.goSwitchOn.activeInHierarchy);
		// Craft All fills the crafting slots, and Craft then makes the item, which switches the
		// gate on.
		play.TapWorld(26, 20).Run("seconds 4").TalkTo(Play.Npc("Crafter")).Run("press texCraftAll", "frames 2", "press texBtCraft", "frames 2");
		Assert.True(gate.goSwitchOn.activeInHierarchy && !gate.goSwitchOff.activeInHierarchy);
		Material portal = Play.Trigger(eTriggerType.hellgate).transform.Find("portal/body").GetComponent<Renderer>().material;
		Vector2 frame = portal.mainTextureOffset;
		play.Run("frames 6");                                // more than one step of its 16-frame sheet, less than the whole loop
		Assert.NotEqual(frame, portal.mainTextureOffset);    // the portal's texture sheet runs
		play.TapWorld(22, 18).Run("seconds 3").TapBody(Play.Trigger(eTriggerType.hellgate).transform).Run("seconds 4");
		Assert.True(play.Shows("Dark Pit ?"));
		play.Run("press btContinue").Loaded(eLevelType.hell);
		Assert.True(play.Shows("Dark Pit (Atrium)") && play.Shows("Find the exit"));
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		DungeonSave hub = Assert.Single(dungeon.dungeonSaveList);                            // the hub is saved on the way to hell
		Assert.Equal(eLevelType.hub, hub.dungeon.type);
		// From hell's exit back to the hub.
		play.ToTheExit().Run("press btContinue").Loaded(eLevelType.hub);
		Assert.Equal(2, dungeon.dungeonSaveList.Count);                                      // hell is saved on the way back
		Assert.True(Play.Trigger(eTriggerType.breakable).activated);                         // and the hub restored, its barrel still broken
		// The hub's sectors are the very objects that were saved, not rebuilt ones.
		Assert.Same(hub.Sector, dungeon.Sector);
	}

	[Fact]
	public void AClosedHellgateIgnoresATap()
	{
		Play play = Play.Continue();
		Vector3 start = Play.Hero().transform.position;
		play.TapBody(Play.Trigger(eTriggerType.hellgate).transform).Run("seconds 4");
		// A closed hellgate doesn't even make the hero walk to it.
		Assert.Equal(start, Play.Hero().transform.position);
		Assert.False(play.Shows("Dark Pit ?"));
	}

	[Fact]
	public void WithAutoOpenOnWalkingOverAChestOrAShrineOpensIt()
	{
		Play play = Play.Continue(Play.Played(settings => settings.autoOpenChests = settings.autoOpenShrines = true));  // both auto-open settings on
		Assert.True(Play.Hero().AI.autoOpenChests && Play.Hero().AI.autoOpenShrines);
		TriggerClass chest = Play.Trigger(eTriggerType.chest);
		play.TapWorld(10, 18).Run("seconds 3").TapWorld(11, 28).Run("seconds 4");   // across the chest, with the floor beyond it in view
		Assert.True(chest.activated);
		Assert.Equal(1, Play.Game().dungeon.stats.openedChests);
		Assert.NotEmpty(Object.FindObjectOfType<floorLoot>().floorItems);
		// A walk on, over the shrine.
		play.TapWorld(20, 16).Run("seconds 6").TapWorld(28, 16).Run("seconds 4");
		Assert.True(Play.Trigger(eTriggerType.shrine).activated);
		Assert.Equal(1, Play.Game().dungeon.stats.usedShrines);
	}

	[Fact]
	public void TheMonsterShrineInHellRaisesChampionsAndARare()
	{
		// The two prepare actions are combined into one delegate, which runs Played and then Edit
		// after Saved. sgOpen opens the hellgate so that ToHell can pass.
		Play play = Play.Continue(Play.Played + Play.Edit(s => s.sgOpen = true)).ToHell().ToTheTrigger(eTriggerType.shrine);   // autofight off
		TriggerClass shrine = Play.Trigger(eTriggerType.shrine);
		Assert.Equal(eShrineType.monster, shrine.shrineType);
		Assert.True(play.Run("frames 2").Shows("Don't go looking for trouble"));
		play.Run("seconds 2");
		Enemy_Control[] raised = Object.FindObjectsOfType<Enemy_Control>().Where(e => e.quality == eEnemyQualityType.champion || e.quality == eEnemyQualityType.rare).ToArray();
		// The shrine raises four or five champions and rares, of which exactly one is rare.
		Assert.InRange(raised.Length, 4, 5);
		Assert.Single(raised, e => e.quality == eEnemyQualityType.rare);
	}
}
