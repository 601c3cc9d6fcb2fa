/// <summary>
/// Fifteen states valued 0 for rush through 14 for freeze, with rush as the default.
/// </summary>
public enum eEnemyState
{
	rush,
	attack,
	hit,
	taunt,
	skill,
	observe,
	rushDelay,
	stunned,
	knockBack,
	flee,
	rammer,
	blinded,
	goAgressive,
	enrage,
	freeze
}
