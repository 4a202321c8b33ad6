using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;

/// <summary>
/// Shows one player's landscape map: switches between the players' maps, highlights what scored,
/// and holds the free slots that tiles are dropped on.
/// </summary>
public class MapController : zfMonoBehaviourSingleton<MapController>
{
    private readonly List<TileDropController> slots = new List<TileDropController>();
    private Guid shownPlayer;

    public Promise SwitchAnimation(Player player, string reason, bool animate = true)
    {
        bool switched;
        return SwitchToMap(player, reason, out switched);
    }

    /// <summary>
    /// Shows the player's map; switched tells whether another map was shown before.
    /// </summary>
    public Promise SwitchToMap(Player player, string reason, out bool switched)
    {
        switched = player.Id != shownPlayer;
        shownPlayer = player.Id;
        return Resolved();
    }

    public Promise HighlightTiles(Guid playerId, List<int> tileIds, int score, float duration)
    {
        return Resolved();
    }

    public Promise HighlightRegion(Guid playerId, Region region, int score, float duration)
    {
        return Resolved();
    }

    public Promise HighlightIcons(Guid playerId, List<int> tileIds, List<MapIcon.IconType> icons, int score)
    {
        return Resolved();
    }

    public void HighlightSlots(bool show)
    {
        foreach (var slot in slots)
        {
            slot.HighlightDrop(show);
        }
    }

    /// <summary>
    /// Shows the player's map for the scoring of a scroll.
    /// </summary>
    public void PrepareScroll(Guid playerId, int fieldId)
    {
        shownPlayer = playerId;
    }

    public void RemoveSlot(TileDropController slot)
    {
        slots.Remove(slot);
    }

    /// <summary>
    /// Lays a tile on the map at its board position.
    /// </summary>
    public void SetupTile(GameObject tile, Vector2 position, bool instant)
    {
        tile.transform.SetParent(transform, false);
        tile.GetComponent<RectTransform>().anchoredPosition = position;
    }

    private static Promise Resolved()
    {
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
    }
}
