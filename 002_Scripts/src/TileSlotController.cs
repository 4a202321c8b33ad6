using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;

/// <summary>
/// The shown seat's hand of tiles, and the tile dropped on a map slot that waits for the player to
/// confirm it.
/// </summary>
public class TileSlotController : zfMonoBehaviourSingleton<TileSlotController>
{
    private TileDragController currentTile;
    private TileDropController currentSlot;
    private bool constructing;

    /// <summary>
    /// Shows the player's hand; resolves at once.
    /// </summary>
    public Promise SpawnTiles(Player player, bool instant, bool reload = false)
    {
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
    }

    public void StartConstruction(bool start)
    {
        constructing = start;
    }

    /// <summary>
    /// A new purchase starts without a tile waiting on the map.
    /// </summary>
    public void SetupPurchase()
    {
        ReturnAllTiles();
    }

    public void ReturnAllTiles()
    {
        currentTile = null;
        currentSlot = null;
    }

    public void SetCurrentTile(GameObject tile, TileDropController slot)
    {
        currentTile = tile.GetComponent<TileDragController>();
        currentSlot = slot;
    }

    /// <summary>
    /// Whether a tile waits on a slot where its rotation is still legal.
    /// </summary>
    public bool CheckConfirm()
    {
        return constructing && currentTile != null && currentSlot.CheckBeforeConfirm(currentTile);
    }

    /// <summary>
    /// Lays the waiting tile down and asks the rules to place it; resolves once it lies on the map.
    /// </summary>
    public Promise Confirm()
    {
        var def = new Deferred();
        var tile = currentTile;
        currentSlot.CompleteDrop(tile).Done(() =>
        {
            MessageManager.Instance.RequestPlaceTile(tile.PlayerID, tile.TileID, tile.XPos, tile.YPos, tile.GetOrientation());
            def.Resolve();
        });
        ReturnAllTiles();
        return def.Promise();
    }
}
