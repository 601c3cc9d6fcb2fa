/// <summary>
/// Ten trigger components valued 0 for triggerVis through 9 for triggerOpenClose, in declared
/// order.
/// </summary>
public enum eTriggerComponent
{
	triggerVis,
	triggerMarker,
	triggerAnim,
	triggerAnimEnd,
	triggerStartObject,
	triggerEndObject,
	TriggerCol,
	TriggerTilesCol,
	removableCol,
	triggerOpenClose
}
