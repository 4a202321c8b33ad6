/*
 * Sends a purchase request to the game logic for the current game: the buying player asks for
 * piece PieceId from player FromplayerId, with MessageManager.Instance as the message manager. The
 * promise resolves right after RequestPurchase returns and is rejected with any exception it
 * throws.
 */
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayRequestPurchaseCommand : ICommand
    {
        public DisplayRequestPurchaseCommand(Guid buyingplayerId, Guid fromplayerId, int pieceId)
        {
            this.BuyingplayerId = buyingplayerId;
            this.FromplayerId = fromplayerId;
            this.PieceId = pieceId;
        }

        public Guid BuyingplayerId { get; set; }

        public Guid FromplayerId { get; set; }
        public int PieceId { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                // Argument order matters: buyer id, message manager, seller id, then piece id.
                GameLogicController.RequestPurchase(game, this.BuyingplayerId, MessageManager.Instance, this.FromplayerId, this.PieceId);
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
