//This class defines all external ids of the events that
//the game supports.
public static class GPGSIds
{
    /* Events */
    public const string event_first_boss = "EVENT_ID_PLACEHOLDER";
}
