using System;
using Promises;
using UnityEngine;

/// <summary>
/// The flights of tiles between the bag, the shops and the seats.
/// </summary>
public class TileAnimationHelper : zfMonoBehaviourSingleton<TileAnimationHelper>
{
    /// <summary>
    /// A bought tile moves from the seller's shop to the buyer; resolves at once.
    /// </summary>
    public Promise BuyTile(Guid buyingPlayerId, Guid fromPlayerId, int tileId)
    {
        return Resolved();
    }

    /// <summary>
    /// A tile comes out of the bag into a shop slot; resolves at once.
    /// </summary>
    public Promise PullTileFromBag(bool instant, int tileId, Transform target, int slot, float scale)
    {
        return Resolved();
    }

    /// <summary>
    /// A discarded tile goes back into the bag and leaves the screen.
    /// </summary>
    public Promise PutTileIntoBag(Transform tile)
    {
        TrashMan.despawn(tile.gameObject);
        return Resolved();
    }

    private static Promise Resolved()
    {
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
    }
}
