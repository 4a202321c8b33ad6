/*
 * Acts as one map slot that a dragged tile can be dropped onto during the construction phase.
 * Pointer enter snaps the currently dragged tile (the static TileDragController.draggedObject) to
 * this slot and turns it to its first legal orientation, pointer exit clears that snap, and a drop
 * hands the tile and this slot to TileSlotController. All of these share the legalOrientations
 * list, which SetLegalOrientations fills by trial-placing the tile in four orientations; enter,
 * drop and rotation do nothing useful while it is empty. CompleteDrop commits the placement and
 * removes the slot from the map, and a tutorial check can limit which slot accepts a tile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class TileDropController : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Only OnDrop checks this flag; CompleteDrop clears it, so a filled slot refuses further
    /// drops.
    /// </summary>
    public bool AcceptDrop;
    public bool Temporary;
    /// <summary>
    /// Taken from the first SetupTemporary call made while the tile list is empty; later calls
    /// leave it unchanged.
    /// </summary>
    public int TemporaryDepth;
    private List<int> temporaryTiles; //List of all the tileIds this temporary drop can take.

    [SerializeField] private Transform FogHolder;

    private ParticleSystem.Particle[] m_Particles;
    private TileDragController snappedTile;

    /// <summary>
    /// Grid coordinate of the slot. SetLegalOrientations turns it into rule indices by adding 18 to
    /// x and to the negated y, and BlockedByTutorial compares it with fixed positions.
    /// </summary>
    public Vector2 tilePosition;
    /// <summary>
    /// Orientation indices from 0 to 3 that passed trial placement, in ascending order; each
    /// SetLegalOrientations call replaces the whole list.
    /// </summary>
    public List<int> legalOrientations;
    public RectTransform[] corners;

    /// <summary>
    /// True while the corner pulse should keep looping. AnimateCorners checks it after each
    /// half-cycle, so HighlightDrop(false) ends the loop.
    /// </summary>
    private bool highlight;

    /// <summary>
    /// Unless instant, the slot's RawImage fades from transparent to its current color over the GUI
    /// duration; when instant its color is left as it is. Corner images are always made transparent
    /// here, so they stay hidden until HighlightDrop shows them.
    /// </summary>
    public void Setup(Vector2 pos, bool instant)
    {
        tilePosition = pos;
        RawImage img = GetComponent <RawImage>();
        Color tgtColor = img.color;
        tgtColor.a = 0;
        if(!instant)
        {
            img.color = tgtColor;
            tgtColor.a = 1;
            Go.to(img, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().colorProp("color", tgtColor, false));
        }
        // This reset is needed because the non-instant branch raised alpha to 1 for the tween
        // target.
        tgtColor.a = 0;
        for (int i = 0; i < corners.Length; i++)
        {
            corners[i].GetComponent<Image>().color = tgtColor;
        }
    }

    /// <summary>
    /// Marks the slot as temporary and records a tile id it may take, without duplicates. The depth
    /// is only set while the list is empty, so the first tile decides it.
    /// </summary>
    public void SetupTemporary(int tileId, int depth)
    {
        Temporary = true;
        if(temporaryTiles == null)
        {
            temporaryTiles = new List<int>();
        }
        if(temporaryTiles.Count == 0)
        {
            TemporaryDepth = depth;
        }
        if(!temporaryTiles.Contains(tileId))
        {
            temporaryTiles.Add(tileId);
        }
    }

    /// <summary>
    /// Returns true once the last tile id is gone, which tells the caller the temporary slot has no
    /// tiles left. Removing an id that isn't present still reports the current emptiness.
    /// </summary>
    public bool RemoveTemporaryTile(int tileId)
    {
        temporaryTiles.Remove(tileId);
        if(temporaryTiles.Count == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fades the corners to full or zero alpha over half the GUI duration. The alpha target uses
    /// the slot's RawImage color, not the corners' own color. The pulse coroutine starts only when
    /// highlight goes from false to true, so repeated show calls do not stack coroutines.
    /// </summary>
    public void HighlightDrop(bool show)
    {
        RawImage img = GetComponent<RawImage>();
        Color tgtColor = img.color;
        tgtColor.a = show ? 1 : 0;
        if(!highlight && show)
        {
            StartCoroutine(AnimateCorners());
        }
        highlight = show;
        for (int i = 0; i < corners.Length; i++)
        {
            Go.to(corners[i].GetComponent<Image>(), ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().colorProp("color",tgtColor, false));
        }
    }

    /// <summary>
    /// While highlight holds, each corner moves between its mirrored offset and its offset. For
    /// example, corner 0 travels from (-5,5) to (5,-5) in half a second, because the timer grows by
    /// twice deltaTime, and then travels back. Once highlight turns false the current half-cycle
    /// still finishes, and then every corner eases to zero over another half second. Only four
    /// offsets exist, so corners must have at most four entries.
    /// </summary>
    private IEnumerator AnimateCorners()
    {
        Vector2[] animPositions = new Vector2[4];
        animPositions[0] = new Vector2(5, -5);
        animPositions[1] = new Vector2(-5, -5);
        animPositions[2] = new Vector2(-5, 5);
        animPositions[3] = new Vector2(5, 5);
        bool animIn = true;
        float timer = 0;
        highlight = true;
        while(highlight)
        {
            while(timer < 1)
            {
                // The timer can pass 1 on the last frame, and it falls below 0 as 1 - timer.
                // Vector2.Lerp clamps both cases, so corners end exactly on their targets.
                timer += Time.deltaTime * 2;
                for (int i = 0; i < corners.Length; i++)
                {
                    corners[i].anchoredPosition = Vector2.Lerp(animPositions[i] * -1, animPositions[i], animIn ? timer : 1 - timer);
                }
                yield return 0;
            }
            timer = 0;
            animIn = !animIn;
        }

        timer = 0;
        // Current positions are captured so the settle step starts wherever the pulse stopped.
        Vector2[] animStartPositions = new Vector2[4];
        for (int i = 0; i < corners.Length; i++)
        {
            animStartPositions[i] = corners[i].anchoredPosition;
        }
        while (timer < 1)
        {
            timer += Time.deltaTime * 2;
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i].anchoredPosition = Vector2.Lerp(animStartPositions[i], Vector2.zero , timer);
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Raises the alpha of each child Image tagged "cloud" under FogHolder from 0 toward 1 over
    /// about two seconds, since the timer grows by half of deltaTime. Images without that tag keep
    /// their color.
    /// </summary>
    private IEnumerator SpawnFogRoutine()
    {
        Image[] clouds = FogHolder.GetComponentsInChildren<Image>();
        float timer = 0;
        while(timer < 1)
        {
            timer += Time.deltaTime * 0.5f;
            for (int i = 0; i < clouds.Length; i++)
            {
                if(clouds[i].gameObject.tag == "cloud")
                {
                    Color tgtColor = clouds[i].color;
                    tgtColor.a = timer;
                    clouds[i].color = tgtColor;
                }
            }
            yield return 0;
        }
    }

    #region Events

    /// <summary>
    /// Ignored unless drops are accepted, the phase is construction, a tile is mid-drag, at least
    /// one legal orientation exists and the tutorial allows this slot. The placement itself is then
    /// left to TileSlotController.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (!AcceptDrop)
        {
            return;
        }
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        if (gameData.Data.GamePhase != GamePhase.ConstructionPhase)
        {
            return;
        }
        if(TileDragController.draggedObject == null || TileDragController.draggedObject.DragState != DragState.Dragging)
        {
            return;
        }
        if(legalOrientations.Count == 0)
        {
            return;
        }

        if(BlockedByTutorial())
        {
            return;
        }

        TileSlotController.Instance.SetCurrentTile(TileDragController.draggedObject.gameObject, this);
    }

    /// <summary>
    /// Recomputes the legal orientations first, so the answer reflects current game data rather
    /// than the list built on pointer enter. Returns true only when the tile's present orientation
    /// is among them.
    /// </summary>
    public bool CheckBeforeConfirm(TileDragController tile)
    {
        if (SetLegalOrientations(tile) && legalOrientations.Contains(tile.GetOrientation()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Commits the tile at the slot's coordinates, then waits for the drag-success animation to
    /// land on this slot. Only after that does it remove the slot from the map, register the tile
    /// there and disable further drops. The returned promise resolves after that cleanup, so
    /// callers can chain on the tile being final.
    /// </summary>
    public Promises.Promise CompleteDrop(TileDragController tile)
    {
        Promises.Deferred def = new Promises.Deferred();

        MapController.Instance.HighlightSlots(false);
        tile.PlaceTile((int)tilePosition.x, (int)tilePosition.y);
        tile.DragSuccess(GetComponent<RectTransform>()).Done(() =>
        {
            MapController.Instance.RemoveSlot(this);
            MapController.Instance.SetupTile(tile.gameObject, tilePosition, false);
            AcceptDrop = false;
            tile.FinalDrop();
            def.Resolve();
        });
        return def.Promise();
    }

    /// <summary>
    /// Snaps the tile only when it is mid-drag, its trigger direction is not None and this slot
    /// already has legal orientations. The tile is stored so OnPointerExit knows a snap is active,
    /// and it is turned to the lowest legal orientation.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        if (gameData.Data.GamePhase != GamePhase.ConstructionPhase)
        {
            return;
        }

        TileDragController tile = TileDragController.draggedObject;
        if (tile != null && tile.DragState == DragState.Dragging && tile.DragTriggerDir != DragTriggerDir.None && legalOrientations.Count > 0)
        {
            if(BlockedByTutorial())
            {
                return;
            }

            snappedTile = TileDragController.draggedObject;
            snappedTile.SetSnap(this);
            tile.SetOrientation(legalOrientations[0]);
        }
    }

    /// <summary>
    /// Converts the slot position to grid indices; for example, tilePosition (0,-1) gives x 18 and
    /// y 19. It then asks TileController.PlacePiece about each orientation from 0 to 3 and keeps
    /// those that pass. When the player has a placement order for this tile, the tile's stored
    /// orientation is saved before the trials and written back after them. Returns whether any
    /// orientation passed.
    /// </summary>
    public bool SetLegalOrientations(TileDragController draggedObject)
    {
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        Player player = gameData.Data.Players[draggedObject.PlayerID];
        int x = (int)tilePosition.x + 18;
        int y = (int)tilePosition.y * -1 + 18;
        legalOrientations = new List<int>();

        bool hasPlacementOrder = false; //Temporary to save the original orientation in case we decide not to place it.
        int originalOrientation = 0;
        //Var is used to store the old orientation in case we pick the tile off the temporary orientation.
        for (int i = player.TilePlacementOrders.Count - 1; i >= 0; i--)
        {
            // The match compares against the order's byte value. Every matching order saves the
            // same orientation, so scanning all of them is harmless.
            if (player.TilePlacementOrders[i].Value == (byte)draggedObject.TileID)
            {
                hasPlacementOrder = true;
                originalOrientation = gameData.Data.LandscapeTiles[draggedObject.TileID].Orientation;
            }
        }

        for (int i = 0; i < 4; i++)
        {
            if (TileController.PlacePiece(gameData.Data, player, draggedObject.TileID, x, y, i, true))
            {
                legalOrientations.Add(i);
            }
        }

        //This restores the old orientation. Note this should not be removed, else it will changed whenever we do a check for legalorientation.
        if (hasPlacementOrder)
        {
            gameData.Data.LandscapeTiles[draggedObject.TileID].Orientation = originalOrientation;
        }

        return legalOrientations.Count > 0;
    }

    /// <summary>
    /// True only when there are two or more legal orientations, meaning a rotation would give a
    /// different result.
    /// </summary>
    public bool HasOrientationOptions()
    {
        return legalOrientations.Count > 1;
    }

    /// <summary>
    /// Clears the snap only if this slot recorded one on enter and the tile is still being dragged;
    /// otherwise snappedTile keeps its value.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        if (gameData.Data.GamePhase != GamePhase.ConstructionPhase)
        {
            return;
        }

        if (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState == DragState.Dragging && TileDragController.draggedObject.DragTriggerDir != DragTriggerDir.None && snappedTile != null)
        {
            TileDragController.draggedObject.ClearSnap(this);
            ReleaseTile();
        }
    }

    public void ReleaseTile()
    {
        snappedTile = null;
    }

    /// <summary>
    /// Steps the tile to the next legal orientation in list order and wraps from last to first. For
    /// example, with [0, 2, 3] and a current orientation of 3 it goes to 0. With fewer than two
    /// options it calls NoOtherOptions instead. If the current orientation isn't in the list,
    /// nothing changes and no sound plays.
    /// </summary>
    public void SetNextOrientation(TileDragController draggedObject)
    {
        if (legalOrientations.Count > 1)
        {
            for (int i = 0; i < legalOrientations.Count; i++)
            {
                if (draggedObject.GetOrientation() == legalOrientations[i])
                {
                    SoundManager.Instance.Play("TileRotate");
                    if (i == legalOrientations.Count - 1)
                    {
                        draggedObject.SetOrientation(legalOrientations[0]);
                    }
                    else
                    {
                        draggedObject.SetOrientation(legalOrientations[i + 1]);
                    }
                    // One step: the new rotation would match again further on in the list.
                    break;
                }
            }
        }
        else
        {
            draggedObject.NoOtherOptions();
        }
    }
    #endregion

    /// <summary>
    /// In tutorial 1, steps 3, 6 and 7 each allow a single slot: (0,-1), (-1,0) and (1,0)
    /// respectively, and every other slot is blocked. Any other tutorial or step blocks nothing.
    /// </summary>
    private bool BlockedByTutorial()
    {
        int tutorial = MainGameScreenManager.Instance.Tutorial;
        int tutorialStep = MainGameScreenManager.Instance.TutorialStep;
        if (tutorial == 1)
        {
            if (tutorialStep == 3)
            {
                if (tilePosition != new Vector2(0, -1))
                {
                    return true;
                }
            }
            else if (tutorialStep == 6)
            {
                if (tilePosition != new Vector2(-1, 0))
                {
                    return true;
                }
            }
            else if (tutorialStep == 7)
            {
                if (tilePosition != new Vector2(1, 0))
                {
                    return true;
                }
            }
        }
        return false;
    }

}
