/// <summary>
/// Five tile occupants, where none is 0 and the default, and npc is 4.
/// </summary>
public enum eTileEntity
{
	none,
	player,
	enemy,
	trigger,
	npc
}
