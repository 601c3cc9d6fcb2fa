/// <summary>
/// Eleven GUI modes, where none is 0 and the default, and crafting is 10.
/// </summary>
public enum eGuiMode
{
	none,
	inventory,
	trade,
	stats,
	skills,
	questLog,
	options,
	stash,
	merchant,
	cheat,
	crafting
}
