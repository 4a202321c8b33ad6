/*
 * Takes a tile dropped onto a shop slot during the purchasing phase, animates it onto this slot
 * and then calls PlaceInShopDrop with slotID. Drops that aren't accepted, drops with no tile
 * mid-drag and drops in other phases are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using garvoVo.Logic.IXS.Model;

[DisallowMultipleComponent]
public class TileShopDropController : MonoBehaviour, IDropHandler
{
    public bool AcceptDrop;
    public int slotID;

    public void OnDrop(PointerEventData eventData)
    {
        if (!AcceptDrop)
        {
            return;
        }
        if (TileDragController.draggedObject == null || TileDragController.draggedObject.DragState != DragState.Dragging)
        {
            return;
        }
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        if (gameData.Data.GamePhase != GamePhase.PurchasingPhase)
        {
            return;
        }

        TileDragController.draggedObject.DragSuccess(GetComponent<RectTransform>()).Done(() =>
        {
            // draggedObject is read again here, after the animation, rather than captured at drop
            // time.
            TileDragController.draggedObject.PlaceInShopDrop(slotID);
        });
    }
}
