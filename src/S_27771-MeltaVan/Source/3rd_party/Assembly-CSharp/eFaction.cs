/// <summary>
/// Two sides, good (0) and bad (1).
/// </summary>
public enum eFaction
{
	good,
	bad
}
