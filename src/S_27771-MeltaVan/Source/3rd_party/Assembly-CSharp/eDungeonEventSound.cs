public enum eDungeonEventSound
{
	killCount,
	playerDied,
	door,
	loot,
	portal
}
