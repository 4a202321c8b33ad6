using garvoVo.Logic.IXS.Controller;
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
    /// else the drafted ones; tiles to place can be dragged. Unless instant the tiles grow in, and
    /// the promise resolves when they lie there.
    /// </summary>
    public Promise SpawnTiles(Player player, bool instant, bool reload = false)
    {
        var def = new Deferred();
        bool construction = GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.ConstructionPhase;
        var tiles = construction ? player.TilesToPlace : player.AvailableTiles;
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
                drag.DragTriggerDir = construction ? DragTriggerDir.Any : DragTriggerDir.None;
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

    /// <summary>
    /// The shown seat builds; if none of its tiles fits anywhere, the end-turn button discards them.
    /// </summary>
    public void StartConstruction(bool start)
    {
        constructing = start;
        if (start && NothingFits())
        {
            EndTurnButton.Instance.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
        }
    }

    /// <summary>
    /// A new purchase starts without a tile waiting on the map.
    /// </summary>
    public void SetupPurchase()
    {
        ReturnAllTiles();
    }

    /// <summary>
    /// The tile waiting on a slot goes back to the hand, and the end-turn button has nothing to
    /// confirm.
    /// </summary>
    public void ReturnAllTiles()
    {
        if (currentTile != null)
        {
            EndTurnButton.Instance.Deactivate();
            currentTile.ClearSnap(currentSlot);
            currentTile.SetOrientation(0);
            currentTile.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        currentTile = null;
        currentSlot = null;
    }

    /// <summary>
    /// The dropped tile waits on the slot until the end-turn button confirms it.
    /// </summary>
    public void SetCurrentTile(GameObject tile, TileDropController slot)
    {
        currentTile = tile.GetComponent<TileDragController>();
        currentSlot = slot;
        EndTurnButton.Instance.Activate(currentTile.PlayerID);
    }

    /// <summary>
    /// Whether a tile waits on a slot where its rotation is still legal, or no tile fits anywhere.
    /// </summary>
    public bool CheckConfirm()
    {
        return constructing && (currentTile != null ? currentSlot.CheckBeforeConfirm(currentTile) : NothingFits());
    }

    /// <summary>
    /// Lays the waiting tile down and asks the rules to place it, or asks them to discard the tiles
    /// that fit nowhere; resolves once the seat has no tile left to place, so its turn may end.
    /// </summary>
    public Promise Confirm()
    {
        var def = new Deferred();
        var tile = currentTile;
        var player = GameHolder.Instance.GetCurrentGameData().Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
        if (tile == null)
        {
            foreach (int tileId in player.TilesToPlace)
            {
                MessageManager.Instance.RequestPlaceTile(player.Id, tileId, -1, -1, -1);
            }
            def.Resolve();
            return def.Promise();
        }
        bool last = player.TilesToPlace.Count == 1;
        currentSlot.CompleteDrop(tile).Done(() =>
        {
            MessageManager.Instance.RequestPlaceTile(tile.PlayerID, tile.TileID, tile.XPos, tile.YPos, tile.GetOrientation());
            if (last)
            {
                def.Resolve();
            }
        });
        currentTile = null;
        currentSlot = null;
        return def.Promise();
    }

    private bool NothingFits()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        var player = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
        return player.TilesToPlace.Count > 0 && TileController.GetAllChoices(game, player.Id, player.TilesToPlace).Count == 0;
    }
}
