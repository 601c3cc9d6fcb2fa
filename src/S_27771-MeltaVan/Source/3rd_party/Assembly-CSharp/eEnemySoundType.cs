/// <summary>
/// Ten sound kinds valued 0 for idle through 9 for stunned, in declared order.
/// </summary>
public enum eEnemySoundType
{
	idle,
	taunt,
	hit,
	die,
	attack,
	impact,
	block,
	step,
	skill,
	stunned
}
