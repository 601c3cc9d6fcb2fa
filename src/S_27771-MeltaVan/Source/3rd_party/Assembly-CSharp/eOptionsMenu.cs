/// <summary>
/// Three options pages: Game is 0 and the default, Audio is 1 and Video is 2.
/// </summary>
public enum eOptionsMenu
{
	Game,
	Audio,
	Video
}
