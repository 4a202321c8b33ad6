/// <summary>
/// Which drag moves a tile: None keeps it in place.
/// </summary>
public enum DragTriggerDir
{
    None,
    Any
}
