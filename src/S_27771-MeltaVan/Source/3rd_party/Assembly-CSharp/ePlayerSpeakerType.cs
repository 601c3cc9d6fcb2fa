/// <summary>
/// Five player speaker kinds valued 0 for voice through 4 for loop, in declared order.
/// </summary>
public enum ePlayerSpeakerType
{
	voice,
	weapon,
	body,
	skill,
	loop
}
