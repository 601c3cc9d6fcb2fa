/// <summary>
/// Fifteen modifier kinds valued 0 to 14; inserting a member shifts every later value.
/// </summary>
public enum eEnemyMod
{
	damage,
	damFire,
	damBleeding,
	damPoison,
	attackRating,
	attackSpeed,
	defense,
	speed,
	agroRange,
	attackRange,
	lifeReg,
	ctB,
	thorns,
	damMagic,
	damIce
}
