/// <summary>
/// Four queued target kinds valued 0 to 3, with position as the default value.
/// </summary>
public enum eQueuedTargetType
{
	position,
	trigger,
	npc,
	portal
}
