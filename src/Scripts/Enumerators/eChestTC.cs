/// <summary>
/// Chest loot qualities that Trigger_Manager maps to loot table categories when filling chests.
/// </summary>
public enum eChestTC
{
    normal,
    treasure,
    unique,
    barrel,
    arcade
}
