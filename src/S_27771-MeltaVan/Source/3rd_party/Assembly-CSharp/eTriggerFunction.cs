/// <summary>
/// Nine trigger functions valued 0 for getTriggered through 8 for close, in declared order.
/// </summary>
public enum eTriggerFunction
{
	getTriggered,
	showOutline,
	hideOutline,
	activatedState,
	showMarker,
	hideMarker,
	inactive,
	open,
	close
}
