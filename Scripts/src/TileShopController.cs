/*
 * Drives the row of TilePurchaseController slots that makes up a player's tile shop. ShowShop
 * plays the enter transition and can first fill the slots one by one with tiles pulled from the
 * bag. Setup instead fills the slots directly from the player's available tiles, prices and tiles
 * to place, depending on the game phase. ShowPricing, HidePricing and SetupPurchase forward to
 * every slot, and the lookup methods find a slot by tile id or by emptiness.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Promises;
using garvoVo.Logic.IXS.Model;

[DisallowMultipleComponent]
public class TileShopController : MonoBehaviour
{
    [SerializeField] private TilePurchaseController[] tiles;
    [SerializeField] private zfUGUITweener shopTween;

    public Promise ShowShop()
    {
        Deferred def = new Deferred();

        SoundManager.Instance.Play("MenuPull");
        shopTween.StartTransition("Enter", () =>
        {
            def.Resolve();
        });
        return def.Promise();
    }

    /// <summary>
    /// Empties every slot, then, once the enter transition ends, schedules one pull per slot, each
    /// 0.75 of the GUI duration after the one before. With three slots and a duration of 1, pulls
    /// start at 0, 0.75 and 1.5 seconds. tileIds needs at least one entry per slot. The promise is
    /// resolved from the last slot's callback.
    /// </summary>
    public Promise ShowShop(List<int> tileIds, Guid playerId)
    {
        Deferred def = new Deferred();

        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].SetupEmpty();
        }

        SoundManager.Instance.Play("MenuPull");
        shopTween.StartTransition("Enter", () =>
        {
            float tileTimer = 0;
            for (int t = 0; t < tiles.Length; t++)
            {
                TilePurchaseController controller = tiles[t];
                // Local copies are taken so each delayed callback uses its own slot and tile id
                // rather than the final loop values.
                int slotIndex = t;
                int tileId = tileIds[t];
                Run.After(tileTimer, () =>
                {
                    TileAnimationHelper.Instance.PullTileFromBag(false, tileId, controller.Slot, slotIndex, 0.235f).Done(() =>
                    {
                        controller.Setup(playerId, slotIndex, tileId);
                        controller.SetPurchasable(false);
                        if (slotIndex == tiles.Length - 1)
                        {
                            def.Resolve();
                        }
                    });
                });
                tileTimer += ParameterHolder.Instance.GUIMovementDuration * 0.75f;
            }
        });
        return def.Promise();
    }

    public void Hide()
    {
        SoundManager.Instance.Play("MenuPull");
        shopTween.StartTransition("Exit");
    }

    /// <summary>
    /// Outside the purchasing phase, slot i shows AvailableTiles[i]. In the purchasing phase with
    /// instantUpdate, a slot with a negative price takes the next TilesToPlace entry, counted by
    /// tileBuy, or is emptied when none is left. For example, available [4,7,9], prices [2,-1,-1]
    /// and TilesToPlace [11] give 4, 11 and an empty slot. Slots beyond the available tiles come
    /// from the buffer in construction and are emptied otherwise.
    /// </summary>
    public void Setup(Player player, bool instantUpdate)
    {
        int tileBuy = 0;
        GameData<Game, Player, Statistics> gameData = GameHolder.Instance.GetCurrentGameData();
        List<int> tileBuffer = new List<int>();

        // The buffer holds the tiles to place followed by tiles with placement orders, each id
        // once.
        if (gameData.Data.GamePhase == GamePhase.ConstructionPhase)
        {
            foreach (int tileID in player.TilesToPlace)
            {                
                tileBuffer.Add(tileID);
            }
            foreach (KeyValuePair<int, byte> order in player.TilePlacementOrders)
            {
                if (!tileBuffer.Contains(order.Value))
                {
                    tileBuffer.Add(order.Value);
                }
            }
        }

        for (int i = 0; i < tiles.Length; i++)
        {
            if (player.AvailableTiles.Count > i) //Grab from available tiles
            {
                if (gameData.Data.GamePhase != GamePhase.PurchasingPhase)
                {
                    tiles[i].Setup(player.Id, i, player.AvailableTiles[i]);
                }else
                {
                    if (player.TilePrices[i] < 0 && instantUpdate) //If a tile was just discarded or the server updated its prices, we grab from the tiles to place
                    {
                        if (player.TilesToPlace.Count > tileBuy)
                        {
                            tiles[i].Setup(player.Id, i, player.TilesToPlace[tileBuy]);
                            tiles[i].SetPurchasable(false);
                            tileBuy++;
                        }else
                        {
                            tiles[i].SetupEmpty();
                        }
                    }
                    else
                    {
                        tiles[i].Setup(player.Id, i, player.AvailableTiles[i]);
                    }
                }
            }else
            {
                if(gameData.Data.GamePhase == GamePhase.ConstructionPhase) //In case we are in game we grab from our buffer.
                {
                    if(tileBuffer.Count > i)
                    {
                        tiles[i].Setup(player.Id, i, tileBuffer[i]);
                    }
                    else
                    {
                        tiles[i].SetupEmpty();
                    }
                }else
                {
                    tiles[i].SetupEmpty();
                }
            }
        }
    }

    /// <summary>
    /// Slot i receives TilePrices[i]. The returned promise follows only the last slot, so earlier
    /// slots can still be animating when it resolves.
    /// </summary>
    public Promise ShowPricing(Player player, bool instantUpdate)
    {
        Deferred def = new Deferred();

        for (int i = 0; i < tiles.Length; i++)
        {
            if(i == tiles.Length - 1)
            {
                tiles[i].ShowPricing(player.TilePrices[i], instantUpdate).Done(() =>
                {
                    def.Resolve();
                });
            }else
            {
                tiles[i].ShowPricing(player.TilePrices[i], instantUpdate);
            }
        }

        return def.Promise();
    }

    /// <summary>
    /// Fades out every slot's marker; as with ShowPricing, resolution follows only the last slot.
    /// </summary>
    public Promise HidePricing(bool instantUpdate)
    {
        Deferred def = new Deferred();

        for (int i = 0; i < tiles.Length; i++)
        {
            if(i == tiles.Length - 1)
            {
                tiles[i].HidePricing().Done(() =>
                {
                    def.Resolve();
                });
            }else
            {
                tiles[i].HidePricing();
            }
        }

        return def.Promise();
    }

    /// <summary>
    /// True when no slot holds a tile, and also true when there are no slots.
    /// </summary>
    public bool IsEmpty()
    {
        bool isEmpty = true;
        for (int i = 0; i < tiles.Length; i++)
        {
            if(!tiles[i].IsEmpty)
            {
                isEmpty = false;
            }
        }
        return isEmpty;
    }

    /// <summary>
    /// Uses the first slot whose TileIndex matches, which marks it discarded. Returns null when
    /// nothing matches or the matching slot has no tile.
    /// </summary>
    public GameObject GetTile(int tileId)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (tiles[i].TileIndex == tileId)
            {
                return tiles[i].GetTile();
            }
        }
        return null;
    }

    /// <summary>
    /// Discards every slot whose TileIndex matches; when none matches, only a log line is written.
    /// </summary>
    public Promise DiscardTile(int tileID)
    {
        Deferred def = new Deferred();

        bool tileFound = false;
        for (int i = 0; i < tiles.Length; i++)
        {
            if(tiles[i].TileIndex == tileID)
            {
                tileFound = true;
                tiles[i].Discard().Done(() =>
                {
                    def.Resolve();
                });
            }
        }

        if(!tileFound)
        {
            _GarvoVoLibs.Db.Log("Couldn't find Tile to Discard...");
        }

        return def.Promise();
    }

    /// <summary>
    /// A slot becomes purchasable only when purchase is on and the player's gold is at least its
    /// price. With 5 gold, a price-6 slot is disabled and a price-5 slot is enabled. The slot must
    /// also be active for this to take effect.
    /// </summary>
    public void SetupPurchase(bool purchase, Guid playerId)
    {
        int gold = GameHolder.Instance.GetCurrentGameData().Data.Players[playerId].Gold;
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].SetPurchasable(purchase && !(gold < tiles[i].Price));
        }
    }

    public void DeactivateShop()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].Deactivate();            
        }
    }

    public void SetPosition(Vector2 pos)
    {
        GetComponent<RectTransform>().anchoredPosition = pos;
    }

    public TilePurchaseController GetTileShop(int tileID)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if(tiles[i].TileIndex == tileID)
            {
                return tiles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first slot without a tile, or null when every slot is filled.
    /// </summary>
    public TilePurchaseController GetEmptySlot()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (tiles[i].IsEmpty)
            {
                return tiles[i];
            }
        }
        return null;
    }
}
