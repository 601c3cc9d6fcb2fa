/*
 * Tests quests as a player meets them. A Play either starts a new game or continues the saved
 * hero, with the stash prepared by Taken so that one quest is already open. The tests then fight,
 * tap triggers or talk to NPCs, and read the live Quest_Manager's open and closed lists, the
 * inventory gold and the GUI text drawn last frame. Ids reads the manager afresh on each call, so
 * its result always reflects the latest frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestsTests
{
	static Quest_Manager Quests() { return Object.FindObjectOfType<Quest_Manager>(); }
	/// <summary>
	/// The quest ids of one list, in list order; the enum value indexes questList.
	/// </summary>
	static string[] Ids(eQuestList list) { return Quests().questList[(int)list].Select(q => q.questID).ToArray(); }
	// a quest taken before, in the stash that the heroes share, as GUI_GameSettings.SaveStash writes it
	static System.Action<string> Taken(string quest)
	{
		// One empty inventory bag, the quest open with an action counter of 0, and nothing closed.
		// The stash is written in the prepare step, before Scenes.Start, so the game reads it when
		// it loads.
		return dir => FileIO.SaveStash(new StoryData { inventoryItem = new() { new() }, questListOpen = new() { quest }, questActionCounter = new() { 0 }, questListClosed = new(), questIds = new() { quest } });
	}

	[Fact]
	public void KillsFinishQuestsWithRewardsAndAFollowUpAndPopUpTheJournal()
	{
		Play play = Play.NewGame(prepare: Taken("q_talk"));
		// The quest taken from the stash comes first, followed by the two the new game opens.
		Assert.Equal(new[] { "q_talk", "q_skeletons", "q_chest" }, Ids(eQuestList.open));
		Player_Control hero = Play.Hero();
		int gold = 0, skillPoints = 0, statPoints = 0, lvl = 0;
		// two skeletons slain: the gold of that frame, and the follow-up
		Play.Fight(play, () => Ids(eQuestList.open).Contains("q_champion") || (gold = Play.Inventory().gold) < 0);
		// The reward lands in that one frame: for example, 120 gold before and 170 after.
		Assert.Equal(gold + 50, Play.Inventory().gold);
		// The follow-up takes the second place in the open list.
		Assert.Equal("Champion of Bones", Quests().questList[(int)eQuestList.open][1].title);

		Play.Spawn("Skeleton", eEnemyQualityType.champion);
		// The same trick again: all three values are recorded on every check until q_champion
		// closes.
		Play.Fight(play, () => Ids(eQuestList.closed).Contains("q_champion") || (skillPoints = hero.skillPointsAvaliable) + (statPoints = hero.statPoints.avaliable) + (lvl = hero.lvl) < 0);
		// a level-up of that frame gives as much again
		Assert.Equal(skillPoints + 1 + hero.lvl - lvl, hero.skillPointsAvaliable);
		// Five stat points for the quest and five for each level gained: +5 with no level-up, +10
		// with one.
		Assert.Equal(statPoints + 5 * (1 + hero.lvl - lvl), hero.statPoints.avaliable);
		Assert.True(play.Shows("Closed Quests") && play.Shows("Champion of Bones") && play.Shows("The champion is slain.") && play.Shows("lootType_armor"));
		play.Run("seconds 1");
		// A second later, the armor reward lies on the floor as a magic item.
		Assert.Contains(Object.FindObjectOfType<floorLoot>().floorItems, l => l.Item.type == eItemType.armor && l.Item.quality == eItemQuality.magic);

		// the finished quest popped up in the closed list; the toggle button (without its texture in a pop-up) shows the open list
		play.TapRect(GUI.drawn.First(c => c.kind == "button" && string.IsNullOrEmpty(c.text)).rect);
		Assert.True(play.Shows("Open Quests") && play.Shows("News for the Elder") && play.Shows("Crypt Treasure") && play.Shows("Open a chest in the crypt."));
		// The drag over the list brings the quest description further down into view.
		play.Run("drag 200 400 200 300");
		Assert.True(play.Shows("Tell the Elder in the village what lies below."));
		// The tap at the top middle of the screen closes the journal.
		play.Run("tap 640 50", "frames 2");
		Assert.False(play.Shows("Open Quests"));
	}

	[Fact]
	public void AChestNotABarrelAndTalkingToTheBlacksmithFinishQuestsThatStayFinishedAfterContinue()
	{
		Play play = Play.Continue(Taken("q_chest")).TapWorld(24, 10).Run("seconds 4");
		Assert.True(Play.Trigger(eTriggerType.breakable).activated);
		// Breaking the barrel leaves q_chest open, while the continued game has opened q_talk.
		Assert.Equal(new[] { "q_chest", "q_talk" }, Ids(eQuestList.open));
		int gold = Play.Inventory().gold;
		play.TapBody(Play.Trigger(eTriggerType.chest).transform).Run("seconds 5");
		Assert.Equal(new[] { "q_chest" }, Ids(eQuestList.closed));
		// The chest quest's reward is 20 gold.
		Assert.Equal(gold + 20, Play.Inventory().gold);
		Assert.True(play.Shows("Quest done: Crypt Treasure"));

		NPC blacksmith = Play.Npc("Blacksmith");
		Assert.True(blacksmith.questMarker.activeInHierarchy);
		play.TalkTo(blacksmith).Run("tap 640 360", "frames 2");
		Assert.False(blacksmith.questMarker.activeInHierarchy);
		Assert.Equal(new[] { "q_chest", "q_talk" }, Ids(eQuestList.closed));
		// The Blacksmith quest adds 30 more, for +50 on top of the gold read before the chest.
		Assert.Equal(gold + 50, Play.Inventory().gold);
		Assert.True(play.Shows("Quest done: News for the Elder"));

		// The restart that follows reads only what is on disk, so the quest state must be saved at
		// this point.
		Engine.SendToAll("OnApplicationPause", true);
		Play.Continue(keep: true);
		// After the restart no quest is open again, and the closed ones keep their order.
		Assert.Empty(Ids(eQuestList.open));
		Assert.Equal(new[] { "q_chest", "q_talk" }, Ids(eQuestList.closed));
	}
}
