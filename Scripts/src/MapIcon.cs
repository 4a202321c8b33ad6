using UnityEngine;

/// <summary>
/// An icon on a map tile.
/// </summary>
public class MapIcon : MonoBehaviour
{
    public enum IconType
    {
        Bull
    }
}
