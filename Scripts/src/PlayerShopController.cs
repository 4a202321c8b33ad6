/*
 * Keeps one shop panel for each player in the current game and positions those panels in a row.
 * Setup must run first: it pairs each player in the sorted player list with a serialized panel, in
 * order, and hides every panel. UpdateShops, ShowShops and SetShopPositions then walk the play
 * order, skip the active local player, and place the other players' panels on evenly spread slots
 * from GetPositions. The bulk helpers forward pricing, purchase and deactivation calls to every
 * serialized panel, whether or not a player owns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using garvoVo.Logic.IXS.Model;

public class PlayerShopController : zfMonoBehaviourSingleton<PlayerShopController>
{
    [SerializeField]
    private TileShopController[] playerShops;

    /// <summary>
    /// Filled by Setup; every lookup below throws KeyNotFoundException for a player that was not in
    /// PlayerGuidsSorted at that time.
    /// </summary>
    private Dictionary<Guid, TileShopController> playerShopDict;

    public void Setup()
    {
        GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

        playerShopDict = new Dictionary<Guid, TileShopController>();
        int count = 0;

        // Panels are taken in array order, so there must be at least as many serialized panels as
        // players, and a duplicate player id makes Add throw.
        for (int i = 0; i < game.Data.PlayerGuidsSorted.Count; i++)
        {
            playerShopDict.Add(game.Data.PlayerGuidsSorted[i], playerShops[count]);
            playerShops[count].Hide();

            count += 1;
        }

        // Panels left over when there are fewer players than panels stay hidden for the whole
        // game.
        for (int i = count; i < playerShops.Length; i++)
        {
            playerShops[i].Hide();
        }
    }

    public void UpdateShops(bool instantUpdate)
    {
        GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

        // One slot fewer than players, because the local player gets no panel; this assumes
        // exactly one entry in PlayerOrder equals ActiveLocalPlayer, otherwise index runs past the
        // array.
        Vector2[] positions = GetPositions(game.Data.PlayerOrder.Count - 1);

        int index = 0;

        for (int i = 0; i < game.Data.PlayerOrder.Count; i++)
        {
            Guid playerId = game.Data.PlayerOrder[i];

            if (playerId == MainGameScreenManager.Instance.ActiveLocalPlayer)
            {
                //Skip local player
                playerShopDict[playerId].Hide();
            }
            else
            {
                playerShopDict[playerId].Setup(game.Data.Players[playerId], instantUpdate);
                playerShopDict[playerId].SetPosition(positions[index]);
                index += 1;
            }
        }
    }

    public void ShowShops()
    {
        GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

        Vector2[] positions = GetPositions(game.Data.PlayerOrder.Count - 1);

        int index = 0;

        for (int i = 0; i < game.Data.PlayerOrder.Count; i++)
        {
            Guid playerId = game.Data.PlayerOrder[i];

            if (playerId != MainGameScreenManager.Instance.ActiveLocalPlayer)
            {
                playerShopDict[playerId].ShowShop();
                playerShopDict[playerId].SetPosition(positions[index]);
                index += 1;
            }
        }
    }

    private Vector2[] GetPositions(int count)
    {
        Vector2[] positions = new Vector2[count];

        // Fewer panels get a wider margin, and the row stays centred on x = 0. For example, count
        // 3 gives margin 30, start -250 and step 250, which places panels at -250, 0 and 250.
        // Count 2 gives -155 and 155, and count 1 gives 0.
        int margin = (4 - count) * 30;
        int start = (count - 1) * (-95 - margin);

        for (int i = 0; i < count; i++)
        {
            positions[i] = new Vector2(start, -10);
            start += 190 + 2 * margin;
        }

        return positions;
    }

    public void HidePricing()
    {
        for (int i = 0; i < playerShops.Length; i++)
        {
            playerShops[i].HidePricing(true);
        }
    }

    public void SetupPurchase(bool purchase, Guid playerId)
    {
        // The tile slots are prepared once before every panel receives the purchase state.
        TileSlotController.Instance.SetupPurchase();

        for (int i = 0; i < playerShops.Length; i++)
        {
            playerShops[i].SetupPurchase(purchase, playerId);
        }
    }

    public void DeactivateShop()
    {
        for (int i = 0; i < playerShops.Length; i++)
        {
            playerShops[i].DeactivateShop();
        }
    }

    public void SetShopPositions()
    {
        GameData<Game, Player, Statistics> game = GameHolder.Instance.GetCurrentGameData();

        Vector2[] positions = GetPositions(game.Data.PlayerOrder.Count - 1);

        int index = 0;

        for (int i = 0; i < game.Data.PlayerOrder.Count; i++)
        {
            Guid playerId = game.Data.PlayerOrder[i];
            if (playerId != MainGameScreenManager.Instance.ActiveLocalPlayer)
            {
                playerShopDict[playerId].SetPosition(positions[index]);
                index += 1;
            }
        }
    }

    public TileShopController GetPlayerShop(Guid playerId)
    {
        if (playerShopDict.ContainsKey(playerId))
            return playerShopDict[playerId];

        return null;
    }
}
