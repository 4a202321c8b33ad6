/*
 * AI that picks uniformly at random from the legal choices IXSBaseAI lists for each phase, using
 * the game's own RandGenerator, and sends the pick through the message manager. An empty choice
 * list would throw when it is indexed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.IXS.AI
{
    public class IXSRandomAI : IIXSAI
    {
        public void DoSetPricePhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            List<List<int>> choices = IXSBaseAI.GetAllSetPricePhaseChoices(game, playerId);
            // Next(count) returns an index from 0 to count-1, so any listed price combination can
            // be chosen.
            List<int> myprices = choices[game.RandGenerator.Next(choices.Count)];
            messageManager.RequestSetPrice(playerId, myprices);
        }

        public void DoPurchasingPhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            List<KeyValuePair<Guid, int>> availabletiles = IXSBaseAI.GetAllPurchasingPhaseChoices(game, playerId);
            KeyValuePair<Guid, int> purchasingchoice = availabletiles[game.RandGenerator.Next(availabletiles.Count)];
            messageManager.RequestPurchase(playerId, purchasingchoice.Key, purchasingchoice.Value);
        }

        public void DoConstructionPhase(Game game, IIXSMessageManager messageManager, Guid playerId, List<int> tilesToPlace)
        {
            List<ConstructionOrder> possiblemoves = IXSBaseAI.GetAllConstructionPhaseChoices(game, playerId, tilesToPlace, false);
            ConstructionOrder placementchoice = possiblemoves[game.RandGenerator.Next(possiblemoves.Count)];
            messageManager.RequestPlaceTile(playerId, placementchoice.TileId, placementchoice.XPos, placementchoice.YPos, placementchoice.Orientation);
        }
        /// <summary>
        /// Ends the turn at once with no other action.
        /// </summary>
        public void DoEndTurn(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            messageManager.RequestEndTurn(playerId);
        }
    }
}
