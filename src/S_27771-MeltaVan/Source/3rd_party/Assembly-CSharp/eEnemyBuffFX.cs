/// <summary>
/// Internal list of four enemy buff effects valued 0 to 3 in declared order.
/// </summary>
internal enum eEnemyBuffFX
{
	blinded,
	stunned,
	enraged,
	flee
}
