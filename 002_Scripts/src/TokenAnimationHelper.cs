using System;
using Promises;
using UnityEngine;

/// <summary>
/// The flights of gold tokens between the seats.
/// </summary>
public class TokenAnimationHelper : zfMonoBehaviourSingleton<TokenAnimationHelper>
{
    /// <summary>
    /// The price moves from the buyer to the seller; resolves at once.
    /// </summary>
    public Promise BuyTile(Guid buyingPlayerId, Guid fromPlayerId, int tileId, int cost)
    {
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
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
