using System;
using System.Linq;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// A gold token with the whisky income flies from the bag to the player's gold, which then
    /// grows by it, after the rank badge has paid the rest; resolves when the token has arrived.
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
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                var player = game.Players[PlayerId];
                Action fromBag = () =>
                {
                    GameObject token = CommerceController.Instance.GetShopToken(TileAnimationHelper.Instance.Bag, player.WhiskyIncome);
                    TokenAnimationHelper.Instance.GainIncome(PlayerId, player.WhiskyIncome, token, true).Done(() => def.Resolve());
                };
                if (game.CurrentRoundIndex == 0)
                {
                    fromBag();
                }
                else
                {
                    // After a scored round the entry's board gives way to the player's rank by
                    // score, whose badge is cashed in for the income beyond the whisky.
                    var entry = TurnOrderController.Instance.GetPlayerInfo(PlayerId);
                    entry.AddBadge(1 + game.Players.Values.Count(p => p.Score > player.Score)).Done(() => entry.CashInBadge(Income - player.WhiskyIncome).Done(fromBag));
                }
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
