/// <summary>
/// Whether a tile is being dragged.
/// </summary>
public enum DragState
{
    Idle,
    Dragging
}
