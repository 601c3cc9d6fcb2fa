/// <summary>
/// Two quest lists, where open is 0 and the default, and closed is 1.
/// </summary>
public enum eQuestList
{
	open,
	closed
}
