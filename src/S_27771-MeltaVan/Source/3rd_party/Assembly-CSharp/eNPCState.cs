/// <summary>
/// Four NPC states valued 0 to 3, with idle as the default value.
/// </summary>
public enum eNPCState
{
	idle,
	walk,
	activity,
	talkWithPlayer
}
