/// <summary>
/// Ten skill parameter kinds valued 0 to 9, where forceEnemyState is the last, at 9.
/// </summary>
public enum eSkillParamType
{
	PlayerComponent,
	EnemyComponent,
	Duration,
	Damage,
	Range,
	TargetCount,
	Special1,
	Special2,
	Special3,
	forceEnemyState
}
