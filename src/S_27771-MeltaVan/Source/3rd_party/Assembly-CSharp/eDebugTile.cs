/// <summary>
/// Five debug tile kinds valued 0 to 4, with none as the default value.
/// </summary>
public enum eDebugTile
{
	none,
	floor,
	wall,
	obstacle,
	trigger
}
