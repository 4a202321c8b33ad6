using System;
using Assets.Scripts.Shared;
using Promises;
using UnityEngine;

/// <summary>
/// The flights of tiles between the bag, the shops and the seats.
/// </summary>
public class TileAnimationHelper : zfMonoBehaviourSingleton<TileAnimationHelper>
{
    /// <summary>
    /// The bag that tiles come out of and go back into.
    /// </summary>
    public Transform Bag;

    /// <summary>
    /// A bought tile flies from the seller's shop to the buyer's entry and leaves the shop; resolves
    /// when it has arrived, or at once when the shop does not show it.
    /// </summary>
    public Promise BuyTile(Guid buyingPlayerId, Guid fromPlayerId, int tileId)
    {
        var tile = PlayerShopController.Instance.GetPlayerShop(fromPlayerId).GetTile(tileId);
        if (tile == null)
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }
        return Fly(tile, TurnOrderController.Instance.GetPlayerInfo(buyingPlayerId).transform);
    }

    /// <summary>
    /// A tile comes out of the bag and flies to a shop slot, where the slot then shows it.
    /// </summary>
    public Promise PullTileFromBag(bool instant, int tileId, Transform target, int slot, float scale)
    {
        var tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileId));
        tile.transform.localScale = Vector3.one * scale;
        tile.transform.position = Bag.position;
        return Fly(tile, instant ? null : target);
    }

    /// <summary>
    /// A discarded tile flies back into the bag and leaves the screen.
    /// </summary>
    public Promise PutTileIntoBag(Transform tile)
    {
        return Fly(tile.gameObject, Bag);
    }

    /// <summary>
    /// Moves the tile on the movement layer to the target (none: no flight), then takes it away.
    /// </summary>
    private Promise Fly(GameObject tile, Transform target)
    {
        var def = new Deferred();
        tile.transform.SetParent(MovementLayerManager.Instance.transform);
        Go.to(tile.transform, target == null ? 0f : ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(target == null ? tile.transform.position : target.position).onComplete(t =>
        {
            TrashMan.despawn(tile);
            def.Resolve();
        }));
        return def.Promise();
    }
}
