using System;
using System.Collections.Generic;

/// <summary>
/// The client's record of which tiles lie in each seat's slots while tiles change hands.
/// </summary>
public class DataHolder : zfMonoBehaviourSingleton<DataHolder>
{
    private readonly Dictionary<Guid, List<int>> slots = new Dictionary<Guid, List<int>>();

    /// <summary>
    /// Takes every seat's tiles from the current game.
    /// </summary>
    public void StoreAllPlayers()
    {
        foreach (var player in GameHolder.Instance.GetCurrentGameData().Data.Players.Values)
        {
            slots[player.Id] = new List<int>(player.AvailableTiles);
        }
    }

    public void RemoveTileFromSlot(Guid playerId, int tileId)
    {
        slots[playerId].Remove(tileId);
    }

    public void AddTileToSlots(Guid playerId, int tileId, int slot = -1)
    {
        var tiles = slots[playerId];
        tiles.Insert(slot < 0 || slot > tiles.Count ? tiles.Count : slot, tileId);
    }
}
