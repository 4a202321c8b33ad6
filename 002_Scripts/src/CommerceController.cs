using System;
using System.Collections.Generic;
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

    public Promise ShowPricingDisplay(List<int> prices, bool instant)
    {
        var def = new Deferred();
        this.prices = new List<int>(prices);
        pricesText.text = string.Join(" ", prices.ConvertAll(price => price < 0 ? "x" : price + string.Empty));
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
    /// Sends the shown prices as the seat's pricing, if pricing is open.
    /// </summary>
    public void ConfirmPricing()
    {
        if (pricingEnabled)
        {
            MessageManager.Instance.RequestSetPrice(player.Id, prices);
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
