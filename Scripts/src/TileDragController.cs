using System;
using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The drag behaviour of a tile: which tile of which player it is, its rotation, the slot it is
/// snapped to, its board position once placed, and the shop slot it is bought from.
/// </summary>
public class TileDragController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The tile dragged last; it stays set after the drop.
    /// </summary>
    public static TileDragController draggedObject;

    /// <summary>
    /// The tile waiting in the shop drop, which the end of the turn buys.
    /// </summary>
    private static TileDragController shopDropTile;

    public int TileID;
    public Guid PlayerID;
    public bool inShopDrop;

    private int orientation;
    private TileDropController snap;
    private TilePurchaseController purchaseSlot;
    private int shopSlot;
    private DragTriggerDir dragTriggerDir;

    public DragState DragState { get; private set; }

    /// <summary>
    /// How the tile may be dragged: a drag starts only once the screen has settled, so that a seat
    /// plays its hand once a hand-over has shown it.
    /// </summary>
    public DragTriggerDir DragTriggerDir
    {
        get { return DragState == DragState.Idle && MessageManager.Instance.Busy ? DragTriggerDir.None : dragTriggerDir; }
        set { dragTriggerDir = value; }
    }

    /// <summary>
    /// The board position the tile was placed at (the slot position offset by 18, y flipped).
    /// </summary>
    public int XPos { get; private set; }
    public int YPos { get; private set; }

    /// <summary>
    /// The tile's button turns it while it lies on a slot.
    /// </summary>
    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Turn);
    }

    public void Turn()
    {
        if (snap != null && DragState == DragState.Idle)
        {
            snap.SetNextOrientation(this);
        }
    }

    /// <summary>
    /// A tile that may move starts to follow the pointer. A tile of the hand in the construction
    /// phase first sends the tile waiting on a slot back and lights the slots where it fits.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (DragTriggerDir == DragTriggerDir.None)
        {
            return;
        }
        draggedObject = this;
        DragState = DragState.Dragging;
        if (GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.ConstructionPhase)
        {
            TileSlotController.Instance.ReturnAllTiles();
            MapController.Instance.ShowSlots(this);
        }
    }

    /// <summary>
    /// The tile follows the pointer, or sits on the slot it is snapped to.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (DragState == DragState.Dragging)
        {
            transform.position = snap != null ? snap.transform.position : new Vector3(eventData.position.x, eventData.position.y, 0f);
        }
    }

    /// <summary>
    /// A tile that no drop took stays on the slot it is snapped to, or goes back to where it lay.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (DragState != DragState.Dragging)
        {
            return;
        }
        DragState = DragState.Idle;
        if (snap == null)
        {
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
    }

    public int GetOrientation()
    {
        return orientation;
    }

    public void SetOrientation(int orientation)
    {
        this.orientation = orientation;
        transform.localEulerAngles = Vector3.forward * (-90f * orientation);
    }

    public void SetSnap(TileDropController slot)
    {
        snap = slot;
    }

    public void ClearSnap(TileDropController slot)
    {
        if (snap == slot)
        {
            snap = null;
        }
    }

    /// <summary>
    /// The slot allows one rotation only: the tile shakes instead of turning.
    /// </summary>
    public void NoOtherOptions()
    {
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1.1f).setEaseType(GoEaseType.Punch));
    }

    public void PlaceTile(int x, int y)
    {
        XPos = x + 18;
        YPos = -y + 18;
    }

    /// <summary>
    /// Ends the drag and moves the tile onto the target; resolves when it is there.
    /// </summary>
    public Promise DragSuccess(RectTransform target)
    {
        var def = new Deferred();
        DragState = DragState.Idle;
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().position(target.position).onComplete(t => def.Resolve()));
        return def.Promise();
    }

    /// <summary>
    /// The tile lies on the map for good.
    /// </summary>
    public void FinalDrop()
    {
        DragState = DragState.Idle;
        DragTriggerDir = DragTriggerDir.None;
        snap = null;
    }

    /// <summary>
    /// The tile waits in the local shop slot to be bought when the turn ends.
    /// </summary>
    public void PlaceInShopDrop(int slot)
    {
        inShopDrop = true;
        shopDropTile = this;
        shopSlot = slot;
        // The buyer's entry shows the coin it would pay; the purchase flies that coin.
        TurnOrderController.Instance.GetPlayerInfo(MainGameScreenManager.Instance.ActiveLocalPlayer).ShowShopPreview(purchaseSlot.Price);
        EndTurnButton.Instance.ActivatePurchase(MainGameScreenManager.Instance.ActiveLocalPlayer, PlayerID, TileID);
    }

    /// <summary>
    /// Buys the tile waiting in the shop drop, whichever tile was dragged last.
    /// </summary>
    public Promise Purchase()
    {
        return shopDropTile.purchaseSlot.Purchase(shopDropTile.shopSlot);
    }

    public void SetupPurchase(int tileIndex, Guid owner, bool purchasable, TilePurchaseController slot)
    {
        TileID = tileIndex;
        PlayerID = owner;
        purchaseSlot = slot;
        DragTriggerDir = purchasable ? DragTriggerDir.Any : DragTriggerDir.None;
    }
}
