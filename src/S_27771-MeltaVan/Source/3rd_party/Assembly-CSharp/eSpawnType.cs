/// <summary>
/// Nine spawn kinds valued 0 for playerEntry through 8 for playerRevive, in declared order.
/// </summary>
public enum eSpawnType
{
	playerEntry,
	playerExit,
	playerPortal,
	playerHellgate,
	playerCheckpoint,
	playerHubToD2,
	playerHubToD3,
	playerFromHub,
	playerRevive
}
