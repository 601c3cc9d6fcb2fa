/*
 * Two read sources, where ReadCacheOrNetwork is 0 and so is the default value.
 */
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}
}
