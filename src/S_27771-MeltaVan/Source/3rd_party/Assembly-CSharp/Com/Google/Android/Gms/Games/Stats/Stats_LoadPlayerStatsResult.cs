/*
 * Extends Result, so a stats load result provides both a Status and PlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();
	}
}
