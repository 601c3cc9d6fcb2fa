/*
 * Daily is 1, Weekly 2 and AllTime 3, so an unset field holds 0, which names none of them.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly,
		AllTime
	}
}
