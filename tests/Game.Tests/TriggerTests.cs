/*
 * Drives the game through taps and timed runs, then checks world and GUI state. The first test
 * covers a barrel breaking, a shrine and the stash, the second covers NPC wandering and a
 * merchant, and the third an intro walker. Each step taps, runs for some seconds, then asserts.
 */
using UnityEngine;
using Xunit;

public class TriggerTests
{
	[Fact]
	public void TappingTheHubTriggersDropsLootGivesTheShrineBuffAndOpensTheStash()
	{
		Play play = Play.Continue();
		// The barrel is fetched before the tap so its flag and children can be checked afterwards.
		TriggerClass barrel = Play.Trigger(eTriggerType.breakable);
		play.TapWorld(24, 10).Run("seconds 4");
		Assert.True(barrel.activated);
		Assert.NotEmpty(Object.FindObjectOfType<floorLoot>().floorItems);
		// Once broken, the barrel shows its "shards" child and hides its "barrel" child.
		Assert.True(barrel.transform.Find("shards").gameObject.activeInHierarchy);
		Assert.False(barrel.transform.Find("barrel").gameObject.activeInHierarchy);
		play.TapWorld(24, 16).Run("seconds 2");
		Assert.True(play.Shows("Clouds gather before a storm"));
		Assert.True(Play.Trigger(eTriggerType.shrine).activated);
		// Exactly one shrine use must be counted after the single tap.
		Assert.Equal(1, Play.Game().dungeon.stats.usedShrines);
		play.TapWorld(8, 16).Run("seconds 4");
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.stash].on);
		Assert.True(play.Shows("texShiftAll"));
	}

	[Fact]
	public void TheTravelerWandersAndATapOnTheBlacksmithOpensHisStore()
	{
		Play play = Play.Continue();
		NPC traveler = Play.Npc("Traveler");
		Assert.True(traveler.AI.ready);
		// The start position is kept so movement after eight seconds can be compared.
		Vector3 start = traveler.transform.position;
		play.Run("seconds 8");
		Assert.NotEqual(start, traveler.transform.position);
		// Either state passes, since the traveler may be walking or busy at the moment of
		// checking.
		Assert.Contains(traveler.AI.state, new[] { eNPCState.walk, eNPCState.activity });
		play.TapBody(Play.Npc("Blacksmith").transform).Run("seconds 5");
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.merchant].on);
		Assert.Equal(eNPCState.talkWithPlayer, Play.Npc("Blacksmith").AI.state);
		Assert.True(play.Shows("texBgSlots"));
	}

	[Fact]
	public void TheIntroWalkerWalksOnceThePilotPassesItsNode()
	{
		Play play = new Play();
		Transform walker = GameObject.Find("Walker").transform;
		play.Run("seconds 3");
		// A z past 30 after three seconds shows the walker has moved.
		Assert.True(walker.position.z > 30);
	}
}
