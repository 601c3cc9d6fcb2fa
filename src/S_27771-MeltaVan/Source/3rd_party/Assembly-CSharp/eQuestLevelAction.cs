/// <summary>
/// Nine level quest actions valued 0 for loaded through 8 for npc, in declared order.
/// </summary>
public enum eQuestLevelAction
{
	loaded,
	useExit,
	useEntry,
	killAll,
	lootAll,
	openAllChest,
	exploreAll,
	entity,
	npc
}
