/// <summary>
/// Eleven UI speaker kinds valued 0 for window through 10 for skillBoost, in declared order.
/// </summary>
public enum eUIspeakerType
{
	window,
	select,
	item,
	effect,
	speak,
	ambient,
	music,
	buff,
	unique,
	musicEvent,
	skillBoost
}
