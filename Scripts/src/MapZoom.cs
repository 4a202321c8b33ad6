using UnityEngine;

/// <summary>
/// The zoom of the map view.
/// </summary>
public class MapZoom : zfMonoBehaviourSingleton<MapZoom>
{
    /// <summary>
    /// Hands the zoom back to the player, starting from the whole map.
    /// </summary>
    public void ZoomToManual()
    {
        transform.localScale = Vector3.one;
    }
}
