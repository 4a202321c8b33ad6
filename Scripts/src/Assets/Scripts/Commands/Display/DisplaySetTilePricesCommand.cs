/*
 * Shows the prices a player has set. For the seat currently shown, they go on the pricing display.
 * For any other seat, they go on that player's shop and turn-order entry. The promise resolves
 * when the chosen display's animation finishes, and rejects only on exceptions thrown before
 * Execute returns.
 */
using Promises;
using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplaySetTilePricesCommand : ICommand
    {
        public DisplaySetTilePricesCommand(Guid playerId, List<int> prices)
        {
            PlayerId = playerId;
            Prices = prices;
        }

        public Guid PlayerId { get; set; }

        public List<int> Prices { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                if (MainGameScreenManager._.ActiveLocalPlayer == PlayerId)
                {
                    // For the shown seat, the prices come from this command's list.
                    CommerceController.Instance.ShowPricingDisplay(Prices, false).Done(() => def.Resolve());
                }
                else
                {
                    // For other seats, the shop and turn-order entry are first set up from the
                    // player's game data. Then the shop opens, and its prices are shown from the
                    // player read again from the current game.
                    var game = GameHolder.Instance.GetCurrentGameData();
                    var player = game.Data.Players[PlayerId];
                    PlayerShopController.Instance.GetPlayerShop(PlayerId).Setup(player, false);
                    TurnOrderController.Instance.GetPlayerInfo(PlayerId).Setup(player, false);
                    PlayerShopController.Instance.GetPlayerShop(PlayerId).ShowShop().Done(() => {
                        PlayerShopController.Instance.GetPlayerShop(PlayerId).ShowPricing(GameHolder.Instance.GetCurrentGameData().Data.Players[PlayerId], false).Done(() => def.Resolve());
                    });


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
            return string.Empty;
        }
    }
}
