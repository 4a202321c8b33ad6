using UnityEngine;

/// <summary>
/// The enlarged view of one tile.
/// </summary>
public class TileViewController : zfMonoBehaviourSingleton<TileViewController>
{
    [SerializeField]
    private CanvasGroup view;

    /// <summary>
    /// Enlarges a tile of the shown seat.
    /// </summary>
    public void ShowLocalTile(int tileId)
    {
        ShowTile(tileId, null);
    }

    /// <summary>
    /// Enlarges a tile that lies at the given place.
    /// </summary>
    public void ShowTile(int tileId, RectTransform from)
    {
        view.alpha = 1f;
    }
}
