using System;
using Promises;
using UnityEngine;

/// <summary>
/// The flights of gold tokens between the seats.
/// </summary>
public class TokenAnimationHelper : zfMonoBehaviourSingleton<TokenAnimationHelper>
{
    /// <summary>
    /// The price that the buyer's entry shows as its shop preview flies to the seller, whose gold
    /// grows by twice the price, as the rules pay the seller; resolves when the token has arrived.
    /// </summary>
    public Promise BuyTile(Guid buyingPlayerId, Guid fromPlayerId, int tileId, int cost)
    {
        var token = TurnOrderController.Instance.GetPlayerInfo(buyingPlayerId).GetCoinToken();
        return GainIncome(fromPlayerId, cost * 2, token, true);
    }

    /// <summary>
    /// The token flies to the seat's gold, which grows by the amount; the token then leaves.
    /// </summary>
    public Promise GainIncome(Guid playerId, int gold, GameObject token, bool addGold)
    {
        var def = new Deferred();
        var target = TurnOrderController.Instance.GetPlayerInfo(playerId);
        Go.to(token.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(target.GetCoinTarget().position).onComplete(t =>
        {
            TrashMan.despawn(token);
            if (addGold)
            {
                target.Income(gold);
            }
            def.Resolve();
        }));
        return def.Promise();
    }
}
