/// <summary>
/// Five ordered weights valued 0 for min through 4 for max, so comparisons follow this order.
/// </summary>
public enum eTargetingWeight
{
	min,
	low,
	med,
	high,
	max
}
