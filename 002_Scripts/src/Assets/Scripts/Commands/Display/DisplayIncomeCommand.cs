using System;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// A gold token with the round's income flies from the bag to the player's gold, which then
    /// grows by it; resolves when the token has arrived.
    /// </summary>
    public class DisplayIncomeCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int Income { get; set; }

        public DisplayIncomeCommand(Guid playerId, int totalincome, int newgold)
        {
            this.PlayerId = playerId;
            this.Income = totalincome;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                GameObject token = CommerceController.Instance.GetShopToken(TileAnimationHelper.Instance.Bag, Income);
                TokenAnimationHelper.Instance.GainIncome(PlayerId, Income, token, true).Done(() => def.Resolve());
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
