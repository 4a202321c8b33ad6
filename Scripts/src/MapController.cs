using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one player's landscape map: one map per player under the board, of which one is shown;
/// switches between them with a fade, lays placed tiles on them, highlights what scored, and holds
/// the free slots that tiles are dropped on.
/// </summary>
public class MapController : zfMonoBehaviourSingleton<MapController>
{
    /// <summary>
    /// The size of one board cell; the castle's cell (18, 18) lies at the board's centre.
    /// </summary>
    private const float TileSize = 40f;

    [SerializeField]
    private RectTransform board;
    [SerializeField]
    private Text title;
    [SerializeField]
    private TileDropController slotPrefab;

    private readonly Dictionary<Guid, Transform> maps = new Dictionary<Guid, Transform>();
    private readonly List<TileDropController> slots = new List<TileDropController>();
    private Player shown;

    /// <summary>
    /// Builds one map per player of the game with the tiles that player holds; none is shown yet.
    /// </summary>
    public void Setup(Game game)
    {
        foreach (var map in maps.Values)
        {
            Destroy(map.gameObject);
        }
        maps.Clear();
        shown = null;
        title.text = string.Empty;
        foreach (var player in game.Players.Values)
        {
            maps[player.Id] = new GameObject(player.Name).transform;
            maps[player.Id].SetParent(board, false);
            maps[player.Id].gameObject.SetActive(false);
            foreach (int tileId in player.TileList)
            {
                var tile = game.LandscapeTiles[tileId];
                PlaceTile(player.Id, tileId, tile.Coordinate.X, tile.Coordinate.Y, tile.Orientation, true);
            }
        }
    }

    /// <summary>
    /// Shows the player's map, fading the board out and in unless animate is false.
    /// </summary>
    public Promise SwitchAnimation(Player player, string reason, bool animate = true)
    {
        bool switched;
        return Switch(player, animate, out switched);
    }

    /// <summary>
    /// Shows the player's map; switched tells whether another map was shown before.
    /// </summary>
    public Promise SwitchToMap(Player player, string reason, out bool switched)
    {
        return Switch(player, true, out switched);
    }

    private Promise Switch(Player player, bool animate, out bool switched)
    {
        var def = new Deferred();
        switched = shown == null || shown.Id != player.Id;
        shown = player;
        if (!switched)
        {
            def.Resolve();
            return def.Promise();
        }
        var group = board.GetComponent<CanvasGroup>() ?? board.gameObject.AddComponent<CanvasGroup>();
        float duration = animate ? ParameterHolder.Instance.GUIMovementDuration * 0.5f : 0f;
        Go.to(group, duration, new GoTweenConfig().floatProp("alpha", 0f).onComplete(t =>
        {
            foreach (var map in maps)
            {
                map.Value.gameObject.SetActive(map.Key == shown.Id);
            }
            ShowTitle();
            Go.to(group, duration, new GoTweenConfig().floatProp("alpha", 1f).onComplete(t2 => def.Resolve()));
        }));
        return def.Promise();
    }

    private void ShowTitle()
    {
        title.text = shown == null ? string.Empty : shown.Name + "'s map (tiles: " + maps[shown.Id].GetComponentsInChildren<TileDragController>().Length + ")";
    }

    /// <summary>
    /// Lays a tile on the player's map at its board cell (x, y) with its rotation, growing in unless
    /// instant; a tile already there stays as it is.
    /// </summary>
    public Promise PlaceTile(Guid playerId, int tileId, int x, int y, int orientation, bool instant)
    {
        var def = new Deferred();
        if (FindTile(playerId, tileId) != null)
        {
            def.Resolve();
            return def.Promise();
        }
        var tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileId));
        var drag = tile.GetComponent<TileDragController>();
        drag.TileID = tileId;
        drag.PlayerID = playerId;
        drag.SetOrientation(orientation);
        drag.FinalDrop();
        tile.transform.SetParent(maps[playerId], false);
        tile.GetComponent<RectTransform>().anchoredPosition = new Vector2((x - 18) * TileSize, (18 - y) * TileSize);
        tile.transform.localScale = instant ? Vector3.one : Vector3.zero;
        ShowTitle();
        Go.to(tile.transform, instant ? 0f : ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1f).onComplete(t => def.Resolve()));
        if (instant)
        {
            def.Resolve();
        }
        return def.Promise();
    }

    private TileDragController FindTile(Guid playerId, int tileId)
    {
        foreach (Transform child in maps[playerId])
        {
            var drag = child.GetComponent<TileDragController>();
            if (drag != null && drag.TileID == tileId)
            {
                return drag;
            }
        }
        return null;
    }

    /// <summary>
    /// Lights the tiles up on the player's map for the duration, then adds the score to the player.
    /// </summary>
    public Promise HighlightTiles(Guid playerId, List<int> tileIds, int score, float duration)
    {
        var def = new Deferred();
        var lit = new List<Image>();
        foreach (int tileId in tileIds)
        {
            var tile = FindTile(playerId, tileId);
            var image = tile == null ? null : tile.GetComponent<Image>();
            if (image != null)
            {
                image.color = ScoringController.Instance.scoringColors[ScoringController.Instance.GetHighlightedScoringCard()];
                lit.Add(image);
            }
        }
        Run.After(duration, () =>
        {
            foreach (var image in lit)
            {
                image.color = new Color(1f, 1f, 1f);
            }
            ScoringController.Instance.GainScoreFromCard(playerId, score);
            def.Resolve();
        });
        return def.Promise();
    }

    public Promise HighlightRegion(Guid playerId, Region region, int score, float duration)
    {
        return HighlightTiles(playerId, region.TileIds, score, duration);
    }

    /// <summary>
    /// Lights up the tiles that hold the icons; each icon on them scores scorePerIcon.
    /// </summary>
    public Promise HighlightIcons(Guid playerId, List<int> tileIds, List<MapIcon.IconType> icons, int scorePerIcon)
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        int score = 0;
        foreach (int tileId in tileIds)
        {
            // The bull, the only icon, stands for the cattle on a tile.
            score += game.LandscapeTiles[tileId].GetAllLandscapeObjects(LandscapeObjectType.Cattle) * scorePerIcon;
        }
        return HighlightTiles(playerId, tileIds, score, ParameterHolder.Instance.GUIMovementDuration);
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
        SwitchAnimation(GameHolder.Instance.GetCurrentGameData().Data.Players[playerId], "scroll");
    }

    /// <summary>
    /// Lays a slot on each free cell next to the tiles of the dragged tile's player, on that
    /// player's map, in place of the slots before; the slots where the tile fits light up.
    /// </summary>
    public void ShowSlots(TileDragController tile)
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        foreach (var slot in slots)
        {
            Destroy(slot.gameObject);
        }
        slots.Clear();
        foreach (int cell in TileController.GetBuildableSpaces(game.Players[tile.PlayerID], game))
        {
            var slot = Instantiate(slotPrefab, maps[tile.PlayerID]);
            var position = new Vector2(cell % 37 - 18, 18 - cell / 37);
            slot.GetComponent<RectTransform>().anchoredPosition = position * TileSize;
            slot.Setup(position, true);
            slot.AcceptDrop = true;
            slot.HighlightDrop(slot.SetLegalOrientations(tile));
            slots.Add(slot);
        }
    }

    /// <summary>
    /// The slot that a tile was laid on goes away.
    /// </summary>
    public void RemoveSlot(TileDropController slot)
    {
        slots.Remove(slot);
        Destroy(slot.gameObject);
    }

    /// <summary>
    /// Lays a dropped tile on the shown map at its board position.
    /// </summary>
    public void SetupTile(GameObject tile, Vector2 position, bool instant)
    {
        tile.transform.SetParent(shown == null ? transform : maps[shown.Id], false);
        tile.GetComponent<RectTransform>().anchoredPosition = position * TileSize;
        ShowTitle();
    }
}
