/*
 * Numbering starts at 1, so Social is 2 and the default value 0 matches neither member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection
	{
		Public = 1,
		Social
	}
}
