/// <summary>
/// Eight tier-up kinds valued 0 for playtime through 7 for prepare, in declared order.
/// </summary>
public enum eTierupType
{
	playtime,
	killNorm,
	killChamp,
	killRare,
	killBoss,
	damage,
	openShop,
	prepare
}
