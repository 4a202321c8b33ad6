using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;

/// <summary>
/// The shown seat's hand of tiles, and the tile dropped on a map slot that waits for the player to
/// confirm it.
/// </summary>
public class TileSlotController : zfMonoBehaviourSingleton<TileSlotController>
{
    [SerializeField]
    private Transform[] slots;

    private TileDragController currentTile;
    private TileDropController currentSlot;
    private bool constructing;

    /// <summary>
    /// Shows the player's hand, one tile per slot: the tiles to place in the construction phase,
    /// else the drafted ones. Unless instant the tiles grow in, and the promise resolves when they
    /// lie there.
    /// </summary>
    public Promise SpawnTiles(Player player, bool instant, bool reload = false)
    {
        var def = new Deferred();
        var tiles = GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.ConstructionPhase ? player.TilesToPlace : player.AvailableTiles;
        float duration = ParameterHolder.Instance.GUIMovementDuration * 0.5f;
        for (int i = 0; i < slots.Length; i++)
        {
            foreach (Transform old in slots[i])
            {
                TrashMan.despawn(old.gameObject);
            }
            if (i < tiles.Count)
            {
                var tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tiles[i]));
                var drag = tile.GetComponent<TileDragController>();
                drag.TileID = tiles[i];
                drag.PlayerID = player.Id;
                drag.DragTriggerDir = DragTriggerDir.None;
                drag.SetOrientation(0);
                tile.transform.SetParent(slots[i], false);
                tile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                tile.transform.localScale = instant ? Vector3.one : Vector3.zero;
                Go.to(tile.transform, instant ? 0f : duration, new GoTweenConfig().scale(1f));
            }
        }
        if (instant)
        {
            def.Resolve();
        }
        else
        {
            Run.After(duration, () => def.Resolve());
        }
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
