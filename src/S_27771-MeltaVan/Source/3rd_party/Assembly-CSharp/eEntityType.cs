/// <summary>
/// Four entity kinds, where enemy is 0 and the three trigger kinds are 1 through 3.
/// </summary>
public enum eEntityType
{
	enemy,
	triggerPortal,
	triggerChest,
	triggerUnique
}
