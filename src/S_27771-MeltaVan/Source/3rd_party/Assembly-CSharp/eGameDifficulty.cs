/// <summary>
/// Three difficulties valued 0 to 2; Atrium is the default and Inferno has the highest value.
/// </summary>
public enum eGameDifficulty
{
	Atrium,
	Purgatory,
	Inferno
}
