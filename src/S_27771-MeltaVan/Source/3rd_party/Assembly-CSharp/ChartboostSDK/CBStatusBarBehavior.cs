/*
 * Three status-bar behaviors valued 0 to 2, so a default-initialized value is Ignore.
 */
namespace ChartboostSDK
{
	public enum CBStatusBarBehavior
	{
		Ignore,
		RespectButtons,
		Respect
	}
}
