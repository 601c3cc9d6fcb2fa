using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestsTests
{
	static Quest_Manager Quests() { return Object.FindObjectOfType<Quest_Manager>(); }
	static string[] Ids(eQuestList list) { return Quests().questList[(int)list].Select(q => q.questID).ToArray(); }
	// A living enemy of that quality dies: Spawn_Control.EnemyDied, as Enemy_Control.Kill calls it (the hero's attacks and the death effect are the combat issue's).
	static void Kill(Play play, eEnemyQualityType quality)
	{
		Enemy_Control enemy = Object.FindObjectsOfType<Enemy_Control>().First(e => e.AI.isAlive);
		enemy.quality = quality;
		enemy.AI.isAlive = false;
		Object.FindObjectOfType<Spawn_Control>().EnemyDied(enemy);
		play.Run("frames 2");
	}
	// The hub has no NPC yet (issue 8): one with its hello sounds and a hidden quest marker.
	static NPC Npc(string name)
	{
		NPC npc = new GameObject(name).AddComponent<NPC>();
		npc.nameID = name;
		npc.npcFunction = eNPCFunction.traveler;
		npc.sfxHello = new AudioClip[] { null, null };
		npc.questMarker = new GameObject("questMarker");
		npc.questMarker.SetActive(false);
		return npc;
	}
	// Player_Control.InitTalkToNPC, as the hero reaches the NPC that he walked to.
	static void Talk(Play play, NPC npc)
	{
		Player_Control hero = Object.FindObjectOfType<Player_Control>();
		hero.AI.targetNPC = npc;
		typeof(Player_Control).GetMethod("InitTalkToNPC", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hero, null);
		play.Run("frames 2");
	}
	static void Tap(Play play, Rect r) { play.Run("tap " + (int)(r.x + r.width / 2) + " " + (int)(Screen.height - r.y - r.height / 2)); }

	[Fact]
	public void KillsAndAChestFinishQuestsWithRewardsFollowUpsAndTheJournal()
	{
		Play play = Play.NewGame();
		Assert.Equal(new[] { "q_skeletons", "q_chest" }, Ids(eQuestList.open));
		Player_Control hero = Object.FindObjectOfType<Player_Control>();
		GUI_Inventory inventory = Object.FindObjectOfType<GUI_Inventory>();
		int gold = inventory.gold;

		Kill(play, eEnemyQualityType.champion);
		Kill(play, eEnemyQualityType.normal);
		Assert.Equal(1, Quests().questList[0][0].counter);
		Kill(play, eEnemyQualityType.normal);
		Assert.Equal(new[] { "q_champion", "q_chest" }, Ids(eQuestList.open));
		Assert.Equal("Champion of Bones", Quests().questList[0][0].title);
		Assert.Equal(gold + 50, inventory.gold);

		float exp = hero.exp;
		int skillPoints = hero.skillPointsAvaliable, statPoints = hero.statPoints.avaliable, loot = Object.FindObjectOfType<floorLoot>().floorItems.Count;
		Kill(play, eEnemyQualityType.normal);
		Assert.Contains("q_champion", Ids(eQuestList.open));
		Kill(play, eEnemyQualityType.champion);
		Assert.Equal(new[] { "q_champion" }, Ids(eQuestList.closed));
		Assert.Equal(skillPoints + 1, hero.skillPointsAvaliable);
		Assert.Equal(statPoints + 5, hero.statPoints.avaliable);
		Assert.Equal(exp + 5, hero.exp);
		Assert.True(play.Shows("Closed Quests") && play.Shows("Champion of Bones") && play.Shows("The champion is slain.") && play.Shows("lootType_armor"));
		play.Run("seconds 1");
		Assert.True(Object.FindObjectOfType<floorLoot>().floorItems.Count > loot);

		// the finished quest popped up in the closed list; the toggle button (without its texture in a pop-up) shows the open list, accept closes the journal
		Tap(play, GUI.drawn.First(c => c.kind == "button" && string.IsNullOrEmpty(c.text)).rect);
		Assert.True(play.Shows("Open Quests") && play.Shows("Crypt Treasure") && play.Shows("Open a chest in the crypt."));
		play.Run("press texButtonAccept");
		Assert.False(play.Shows("Open Quests"));

		TriggerClass chest = Object.FindObjectsOfType<TriggerClass>().First(t => t.type == eTriggerType.chest);
		Object.FindObjectOfType<Trigger_Manager>().ExecTrigger(chest);
		play.Run("frames 2");
		Assert.Equal(new[] { "q_talk" }, Ids(eQuestList.open));
		Assert.Equal(new[] { "q_champion", "q_chest" }, Ids(eQuestList.closed));
	}

	[Fact]
	public void TheJournalListsTheOpenQuestsScrollsByDraggingAndClosesByATapOutside()
	{
		Play play = Play.Continue();
		Quest_Manager quests = Quests();
		foreach (string id in new[] { "q_skeletons", "q_chest" }) quests.CreateQuest(Resources.Load<QuestEditor>("Game/Quests/" + id));
		quests.EnableGUI();
		play.Run("frames 1");
		Assert.True(play.Shows("Open Quests") && play.Shows("News for the Elder") && play.Shows("Bone Collector") && play.Shows("Open a chest in the crypt."));
		Assert.False(play.Shows("texButtonAccept"));
		Input.Press(new Vector2(200, 400));
		play.Run("frames 1");
		Input.Hold(new Vector2(200, 300));
		play.Run("frames 1");
		Input.Release(new Vector2(200, 300));
		play.Run("frames 1");
		Assert.True(play.Shows("Kill 2 skeletons in the crypt."));
		play.Run("tap 640 50", "frames 2");
		Assert.False(play.Shows("Open Quests"));
	}

	[Fact]
	public void TalkingToTheQuestNpcFinishesItsQuestAndHidesItsMarkerAndItStaysFinishedAfterContinue()
	{
		Play play = Play.Continue();
		Assert.Equal(new[] { "q_talk" }, Ids(eQuestList.open));
		NPC elder = Npc("Elder");
		Quests().UpdateDungeonLinkedQuests(Play.Game().dungeon);
		Assert.True(elder.questMarker.activeInHierarchy);
		int gold = Object.FindObjectOfType<GUI_Inventory>().gold;
		Talk(play, Npc("Stranger"));
		Assert.Equal(new[] { "q_talk" }, Ids(eQuestList.open));

		Talk(play, elder);
		Assert.False(elder.questMarker.activeInHierarchy);
		Assert.Equal(new[] { "q_talk" }, Ids(eQuestList.closed));
		Assert.Equal(gold + 30, Object.FindObjectOfType<GUI_Inventory>().gold);
		Assert.True(play.Shows("Quest done: News for the Elder"));

		Engine.SendToAll("OnApplicationPause", true);
		Play.Continue(keep: true);
		Assert.Empty(Ids(eQuestList.open));
		Assert.Equal(new[] { "q_talk" }, Ids(eQuestList.closed));
		Assert.Contains("q_talk", Quests().questIDList);
	}
}
