// How an Activate entry of SetActive is set off: while the player is inside the trigger, on
// entering it, on aim + Special1, or at once.
public enum ObjectType
{
    Trigger,
    TriggerEnter,
    Reachable,
    Automatic
}
