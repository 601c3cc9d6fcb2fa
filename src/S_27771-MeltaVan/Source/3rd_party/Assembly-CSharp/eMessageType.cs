/// <summary>
/// Seven message kinds valued 0 for center through 6 for gotoHell, in declared order.
/// </summary>
public enum eMessageType
{
	center,
	enterStage,
	finishStage,
	revive,
	lvlUp,
	backToHub,
	gotoHell
}
