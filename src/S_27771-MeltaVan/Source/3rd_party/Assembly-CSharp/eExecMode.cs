/// <summary>
/// Two execution modes, where onPlayer is 0 and the default, and onItem is 1.
/// </summary>
public enum eExecMode
{
	onPlayer,
	onItem
}
