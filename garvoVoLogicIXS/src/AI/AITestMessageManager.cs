using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// Rehearses requests on the live game: each request runs the rules, and RequestUndo takes it
    /// back. It prompts nobody and ends no turn, so one undo reverts exactly one request.
    /// </summary>
    public class AITestMessageManager : IXSDummyMessageManager
    {
        public Game game;

        public override void RequestSetPrice(Guid playerId, List<int> prices)
        {
            GameLogicController.RequestSetPrice(game, playerId, this, prices);
        }

        public override void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex)
        {
            GameLogicController.RequestPurchase(game, playerId, this, fromPlayer, tileIndex);
        }

        public override void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            GameLogicController.RequestPlaceTile(game, playerId, this, tileId, xPos, yPos, orientation);
        }

        public override void RequestUndo()
        {
            GameLogicController.RequestUndo(game);
        }
    }
}
