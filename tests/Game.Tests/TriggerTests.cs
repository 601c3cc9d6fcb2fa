using System.Linq;
using UnityEngine;
using Xunit;

public class TriggerTests
{
	static T Trigger<T>(System.Func<TriggerClass, bool> which) where T : Component { return Object.FindObjectsOfType<TriggerClass>().First(which).GetComponent<T>(); }
	static NPC Npc(eNPCFunction f) { return Object.FindObjectsOfType<NPC>().First(n => n.npcFunction == f); }
	// Taps a scene object at its middle, a metre above its feet, where the game camera shows it.
	static Player_Control Hero() { return Object.FindObjectOfType<Player_Control>(); }

	[Fact]
	public void TappingTheHubTriggersDropsLootGivesTheShrineBuffAndOpensTheStash()
	{
		Play play = Play.Continue();
		TriggerClass barrel = Trigger<TriggerClass>(t => t.type == eTriggerType.breakable);
		play.TapWorld(24, 10).Run("seconds 4");
		Assert.True(barrel.activated);
		Assert.NotEmpty(Object.FindObjectOfType<floorLoot>().floorItems);
		Assert.True(barrel.transform.Find("shards").gameObject.activeInHierarchy);
		Assert.False(barrel.transform.Find("barrel").gameObject.activeInHierarchy);
		play.TapWorld(24, 16).Run("seconds 2");
		Assert.True(play.Shows("Clouds gather before a storm"));
		Assert.True(Trigger<TriggerClass>(t => t.type == eTriggerType.shrine).activated);
		Assert.Equal(1, Play.Game().dungeon.stats.usedShrines);
		play.TapWorld(8, 16).Run("seconds 4");
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.stash].on);
		Assert.True(play.Shows("texShiftAll"));
	}

	[Fact]
	public void TheTravelerWandersAndATapOnTheBlacksmithOpensHisStore()
	{
		Play play = Play.Continue();
		NPC traveler = Npc(eNPCFunction.traveler);
		Assert.True(traveler.AI.ready);
		Vector3 start = traveler.transform.position;
		play.Run("seconds 8");
		Assert.NotEqual(start, traveler.transform.position);
		Assert.Contains(traveler.AI.state, new[] { eNPCState.walk, eNPCState.activity });
		play.TapBody(Npc(eNPCFunction.merchant).transform).Run("seconds 5");
		Assert.True(Play.Game().guiInfo[(int)eGuiMode.merchant].on);
		Assert.Equal(eNPCState.talkWithPlayer, Npc(eNPCFunction.merchant).AI.state);
		Assert.True(play.Shows("texBgSlots"));
	}

	[Fact]
	public void TheIntroWalkerWalksOnceThePilotPassesItsNode()
	{
		Play play = new Play();
		Transform walker = GameObject.Find("Walker").transform;
		play.Run("seconds 3");
		Assert.True(walker.position.z > 30);
	}
}
