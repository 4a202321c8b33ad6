/*
 * Manages one shop slot that holds a single tile prefab together with its price or delete marker.
 * Setup and SetupEmpty clear the slot and then spawn a tile or leave the slot empty. ShowPricing
 * and HidePricing fade the marker and set the active flag, which SetPurchasable requires before it
 * lets the tile be bought. Purchase moves the tile in DataHolder from the shop owner to the active
 * local player and plays the buy animation, while Discard fades the delete marker and sends the
 * tile to the bag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Promises;

[DisallowMultipleComponent]
public class TilePurchaseController : MonoBehaviour
{
    public int Index { get; private set; }
    public Guid PlayerId { get; private set; }
    public int TileIndex { get; set; }
    public int Price { get; private set; }
    /// <summary>
    /// Emptiness depends only on whether the slot has child transforms, not on the discarded flag.
    /// </summary>
    public bool IsEmpty { get { return tileSlot.childCount == 0; } }
    public Transform Slot { get { return tileSlot; } }

    [SerializeField] private Transform tileSlot;
    [SerializeField] private CanvasGroup priceMarker;
    [SerializeField] private Text priceText;
    [SerializeField] private CanvasGroup deleteMarker;

    private bool purchasable;
    private bool discarded;
    /// <summary>
    /// True from the moment a pricing marker is shown until the slot is hidden, bought, discarded
    /// or turned into a coin. Only then can SetPurchasable enable buying.
    /// </summary>
    private bool active;

    /// <summary>
    /// Returns the first child tile and marks the slot discarded. The tile stays parented here, so
    /// IsEmpty stays false until the tile is moved elsewhere.
    /// </summary>
    public GameObject GetTile()
    {
        if (tileSlot.childCount > 0)
        {
            discarded = true;
            return tileSlot.GetChild(0).gameObject;
        }
        return null;
    }

    public void Setup(Guid playerId, int index, int tileIndex)
    {
        PlayerId = playerId;
        Index = index;
        TileIndex = tileIndex;
        priceMarker.alpha = 0f;
        deleteMarker.alpha = 0f;
        purchasable = false;
        discarded = false;

        if (tileSlot.childCount > 0)
        {
            // The children are gathered first so the transform is not enumerated while they are
            // being despawned.
            List<GameObject> tempObjects = new List<GameObject>();
            foreach (Transform child in tileSlot)
            {
                tempObjects.Add(child.gameObject);
            }
            foreach (GameObject go in tempObjects)
            {
                TrashMan.despawn(go);
            }
        }
        GameObject tile = TrashMan.spawn(Prefabholder.Instance.GetTilePrefab(tileIndex));
        // With a trigger direction of None, drop slots ignore this tile on pointer enter until
        // SetPurchasable sets it up for purchase.
        tile.GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
        tile.transform.SetParent(tileSlot);

        Button button = tile.GetComponent<Button>();
        button.enabled = true;
        // The listener captures this tile's id and components, so a click enlarges the tile
        // spawned here.
        button.onClick.AddListener(() => EnlargeTile(tileIndex, tile.GetComponent<RectTransform>(), tile.GetComponent<TileDragController>()));
        tile.transform.localScale = Vector3.one * 0.235f;
        RectTransform rT = tile.GetComponent<RectTransform>();
        rT.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// A tile sitting in a shop drop is shown by its id alone; any other tile is shown anchored to
    /// its own RectTransform.
    /// </summary>
    public void EnlargeTile(int tileID, RectTransform target, TileDragController drag)
    {
        if(drag.inShopDrop)
        {
            TileViewController.Instance.ShowLocalTile(tileID);
        }else
        {
            TileViewController.Instance.ShowTile(tileID, target);
        }
    }

    public void SetupEmpty()
    {
        discarded = true;
        purchasable = false;
        if (tileSlot.childCount > 0)
        {
            List<GameObject> tempObjects = new List<GameObject>();
            foreach (Transform child in tileSlot)
            {
                tempObjects.Add(child.gameObject);
            }
            foreach (GameObject go in tempObjects)
            {
                TrashMan.despawn(go);
            }
        }
        priceMarker.alpha = 0f;
        deleteMarker.alpha = 0f;
    }

    /// <summary>
    /// Stores the price and picks a marker: a positive price uses the price marker and its text,
    /// while zero or below uses the delete marker. For example, price 3 with no instant update
    /// fades in the price marker and resolves when the tween ends; price -1 with an instant update
    /// resolves at once and leaves the slot inactive.
    /// </summary>
    public Promise ShowPricing(int price, bool instantUpdate)
    {
        Deferred def = new Deferred();

        CanvasGroup markerToChange = priceMarker;
        Price = price;
        if(price <= 0)
        {
            markerToChange = deleteMarker;
        }else
        {
            priceText.text = price + string.Empty;
        }

        // An instant update with price ≤ 0 skips the marker and counts as already discarded. An
        // instant positive price shows its marker at once and resolves then.
        if(!instantUpdate || price > 0)
        {
            if(instantUpdate)
            {
                markerToChange.alpha = 1;
                def.Resolve();
            }
            else
            {
                Go.to(markerToChange, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1, false).onComplete((tween) =>
                {
                    def.Resolve();
                }));
            }
            active = true;
        }else
        {
            discarded = true;
            active = false;
            def.Resolve();
        }

        return def.Promise();
    }

    /// <summary>
    /// Picks the marker from the stored Price, so it fades out the same marker that ShowPricing
    /// chose.
    /// </summary>
    public Promise HidePricing()
    {
        Deferred def = new Deferred();

        CanvasGroup markerToChange = priceMarker;
        if (Price <= 0)
        {
            markerToChange = deleteMarker;
        }
        active = false;
        Go.to(markerToChange, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0, false).onComplete((tween) =>
        {
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// Needs a tile in the slot, because child 0 is read before any animation starts. The tile goes
    /// to the bag only after the delete marker has faded, and the promise resolves when it arrives.
    /// </summary>
    public Promise Discard()
    {
        Deferred def = new Deferred();

        Transform tile = tileSlot.GetChild(0);
        discarded = true;
        active = false;
        Go.to(deleteMarker, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0).onComplete((a) =>
        {
            TileAnimationHelper.Instance.PutTileIntoBag(tile).Done(() =>
            {
                def.Resolve();
            });
        }));

        return def.Promise();
    }

    /// <summary>
    /// Only an active slot that holds a tile passes the flag on to its tile. In every other case
    /// the tile's trigger direction is set to None and purchasable is forced to false, whatever was
    /// requested.
    /// </summary>
    public void SetPurchasable(bool purchasable)
    {
        this.purchasable = purchasable;
        if (tileSlot.childCount > 0 && active)
        {
            Transform tile = tileSlot.GetChild(0);
            tile.GetComponent<TileDragController>().SetupPurchase(TileIndex, PlayerId, purchasable, this);
        }else
        {
            if (tileSlot.childCount > 0)
            {
                Transform tile = tileSlot.GetChild(0);
                tile.GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
            }
            this.purchasable = false;
        }
    }

    /// <summary>
    /// Hides the price marker, deactivates the slot and returns a shop token created at the
    /// marker's position for the stored price.
    /// </summary>
    public GameObject GetCoin()
    {
        Go.to(priceMarker, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        active = false;
        return CommerceController.Instance.GetShopToken(priceMarker.transform, Price);
    }

    /// <summary>
    /// The data changes first: the tile leaves the owner's slot and is added to the active local
    /// player at slotId. Next, purchase mode is closed for that player and the price marker fades.
    /// The promise waits for the token purchase animation.
    /// </summary>
    public Promise Purchase(int slotId)
    {
        Deferred def = new Deferred();
        purchasable = false;
        DataHolder.Instance.RemoveTileFromSlot(PlayerId, TileIndex);
        DataHolder.Instance.AddTileToSlots(MainGameScreenManager.Instance.ActiveLocalPlayer, TileIndex, slotId);
        PlayerShopController.Instance.SetupPurchase(false, MainGameScreenManager.Instance.ActiveLocalPlayer);
        Go.to(priceMarker, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0));

        active = false;
        TokenAnimationHelper.Instance.BuyTile(MainGameScreenManager.Instance.ActiveLocalPlayer, PlayerId, TileIndex, Price).Done(() =>
        {
            def.Resolve();
        });
        return def.Promise();
    }

    /// <summary>
    /// Disables only the tile's trigger and leaves the flags alone, so a later SetPurchasable on an
    /// active slot can enable the tile again.
    /// </summary>
    public void Deactivate()
    {
        if (tileSlot.childCount > 0)
        {
            tileSlot.GetChild(0).GetComponent<TileDragController>().DragTriggerDir = DragTriggerDir.None;
        }
    }
}
