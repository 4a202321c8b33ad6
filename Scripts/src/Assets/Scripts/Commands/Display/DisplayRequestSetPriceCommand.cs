/*
 * Passes a player's chosen prices to the game logic for the current game through RequestSetPrice,
 * with MessageManager.Instance as the message manager. The list is held by reference, so changes
 * made to it before Execute runs are sent too. The promise resolves once the call returns, or
 * rejects with its exception.
 */
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{

    public class DisplayRequestSetPriceCommand : ICommand
    {
        public DisplayRequestSetPriceCommand(Guid playerId, List<int> prices)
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
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                GameLogicController.RequestSetPrice(game, this.PlayerId, MessageManager.Instance, this.Prices);
                def.Resolve();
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
