/// <summary>
/// Five enum values, killCount through portal, numbered 0 to 4 in order.
/// </summary>
public enum eDungeonEventSound
{
	killCount,
	heroDeath,
	door,
	loot,
	portal
}
