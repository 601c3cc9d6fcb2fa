/// <summary>
/// Nine shrine kinds valued 0 for heal through 8 for walkspeed, in declared order.
/// </summary>
public enum eShrineType
{
	heal,
	attack,
	defend,
	repair,
	identify,
	mastery,
	monster,
	resistance,
	walkspeed
}
