/// <summary>
/// Twelve player states valued 0 for observe through 11 for finishedAttack, with observe as the
/// default.
/// </summary>
public enum ePlayerState
{
	observe,
	walk,
	following,
	meleeAttack,
	hit,
	gotoTrigger,
	gotoNPC,
	skill,
	toBlock,
	rangedAttack,
	gotoPortal,
	finishedAttack
}
