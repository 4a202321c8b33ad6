using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Shared;
using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shown seat's own commerce panel: its gold, the prices of its own tiles, its turn marker,
/// and the requests that end its pricing or its purchase.
/// </summary>
public class CommerceController : zfMonoBehaviourSingleton<CommerceController>
{
    [SerializeField]
    private CanvasGroup panel;
    [SerializeField]
    private GameObject activeMarker;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text goldText;
    [SerializeField]
    private Text pricesText;

    private Player player;
    private List<int> prices = new List<int>();
    private bool pricingEnabled;
    private Deferred sent;

    public Promise ShowPricingDisplay(List<int> prices, bool instant)
    {
        var def = new Deferred();
        this.prices = new List<int>(prices);
        ShowPrices();
        pricingEnabled = true;
        // The prices pop up unless instant; the promise resolves when they have.
        if (instant)
        {
            def.Resolve();
        }
        else
        {
            Go.to(pricesText.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch).onComplete(t => def.Resolve()));
        }
        return def.Promise();
    }

    /// <summary>
    /// Resolves when the shown seat has sent its prices.
    /// </summary>
    public Promise PricesSent()
    {
        sent = new Deferred();
        return sent.Promise();
    }

    /// <summary>
    /// The price buttons of the shown seat's tiles while it sets its prices: one gold more, as long
    /// as the prices stay within its gold.
    /// </summary>
    public void RaisePrice(int tile)
    {
        if (CanPrice() && prices[tile] > 0 && prices.Where(price => price > 0).Sum() < player.Gold)
        {
            SetPrice(tile, prices[tile] + 1);
        }
    }

    public void LowerPrice(int tile)
    {
        if (CanPrice() && prices[tile] > 1)
        {
            SetPrice(tile, prices[tile] - 1);
        }
    }

    /// <summary>
    /// Marks the tile for discard; the tile marked before is offered at 1 gold instead, if the gold
    /// allows it.
    /// </summary>
    public void Discard(int tile)
    {
        int marked = prices.IndexOf(-1);
        if (CanPrice() && marked >= 0 && marked != tile && prices.Where(price => price > 0).Sum() - prices[tile] < player.Gold)
        {
            SetPrice(marked, 1);
            SetPrice(tile, -1);
        }
    }

    private bool CanPrice()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        return pricingEnabled && game.GamePhase == GamePhase.SetPricePhase && game.AwaitingInputFromPlayers.Contains(player.Id);
    }

    private void SetPrice(int tile, int price)
    {
        prices[tile] = price;
        ShowPrices();
    }

    private void ShowPrices()
    {
        pricesText.text = string.Join(" ", prices.ConvertAll(price => price < 0 ? "x" : price + string.Empty));
    }

    public void DisablePricings()
    {
        pricingEnabled = false;
    }

    public void SetActiveMarker(bool active)
    {
        activeMarker.SetActive(active);
    }

    public void UpdateData(Player player, bool animate = true)
    {
        this.player = player;
        nameText.text = player.Name;
        goldText.text = player.Gold + string.Empty;
        panel.alpha = 1f;
    }

    public Promise Hide()
    {
        var def = new Deferred();
        Go.to(panel, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0f).onComplete(t => def.Resolve()));
        return def.Promise();
    }

    /// <summary>
    /// Sends the shown prices as the seat's pricing, if pricing is open; then the prices stay.
    /// </summary>
    public void ConfirmPricing()
    {
        if (pricingEnabled)
        {
            pricingEnabled = false;
            MessageManager.Instance.RequestSetPrice(player.Id, prices);
            sent?.Resolve();
        }
    }

    /// <summary>
    /// Passes the purchase, though a tile would be affordable, and ends the turn.
    /// </summary>
    public void DontBuy()
    {
        MessageManager.Instance.RequestPurchase(player.Id, Guid.Empty, -1);
        MessageManager.Instance.RequestEndTurn(player.Id);
    }

    /// <summary>
    /// A gold token showing the price, on the movement layer where the shop's price marker is.
    /// </summary>
    public GameObject GetShopToken(Transform from, int price)
    {
        GameObject token = TrashMan.spawn(Prefabholder.Instance.GetGoldToken());
        token.transform.SetParent(MovementLayerManager.Instance.transform);
        token.transform.position = from.position;
        token.GetComponentInChildren<Text>().text = price + string.Empty;
        return token;
    }
}
