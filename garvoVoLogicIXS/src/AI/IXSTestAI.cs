/*
 * For each decision phase, the opponent fetches the legal choices from IXSBaseAI and sends every
 * one through a throwaway AITestMessageManager on the same game, each followed by an undo. It then
 * draws one choice with the game's own random generator and sends only that one to the real
 * message manager. Because the rehearsal and the real request share one game, each rehearsed
 * request must be undone before the next starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// Opponent that plays each legal choice on a test engine and undoes it straight away, then
    /// still picks at random; it exercises apply and undo for every move.
    /// </summary>
    public class IXSTestAI : IIXSAI
    {
        public void DoSetPricePhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            List<List<int>> choices = IXSBaseAI.GetAllSetPricePhaseChoices(game, playerId);

            // Works on the live game, so each request must be matched by RequestUndo to leave the
            // game unchanged.
            AITestMessageManager atmm = new AITestMessageManager() { game = game };
            
            // Undoing after each request puts every choice back on the same starting state, so the
            // choices are tried independently rather than stacking up.
            for (int i=0; i<choices.Count; i++)
            {
                List<int> choice = choices[i];
                atmm.RequestSetPrice(playerId, choice);
                atmm.RequestUndo();
            }
            
            // The rehearsal plays no part in the pick.
            List<int> myprices = choices[game.RandGenerator.Next(choices.Count)];
            messageManager.RequestSetPrice(playerId, myprices);
        }

        public void DoPurchasingPhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            List<KeyValuePair<Guid, int>> choices = IXSBaseAI.GetAllPurchasingPhaseChoices(game, playerId);


            AITestMessageManager atmm = new AITestMessageManager() { game = game };
            
            for (int i = 0; i < choices.Count; i++)
            {
                KeyValuePair<Guid, int> choice = choices[i];
                atmm.RequestPurchase(playerId, choice.Key, choice.Value);
                atmm.RequestUndo();
            }
            

            // Next(choices.Count) gives an index from 0 to Count - 1. The draw takes a value from
            // the game's generator, which shifts any later draws made from it.
            KeyValuePair<Guid, int> purchasingChoice = choices[game.RandGenerator.Next(choices.Count)];
            messageManager.RequestPurchase(playerId, purchasingChoice.Key, purchasingChoice.Value);
        }

        public void DoConstructionPhase(Game game, IIXSMessageManager messageManager, Guid playerId, List<int> tilesToPlace)
        {
            List<ConstructionOrder> choices = IXSBaseAI.GetAllConstructionPhaseChoices(game, playerId, tilesToPlace, false);

            
            AITestMessageManager atmm = new AITestMessageManager() { game = game };
            
            // Placement choices can include a negative xPos, which goes through the same request
            // and undo pair as a real position.
            for (int i = 0; i < choices.Count; i++)
            {
                ConstructionOrder choice = choices[i];
                atmm.RequestPlaceTile(playerId, choice.TileId, choice.XPos, choice.YPos, choice.Orientation);
                atmm.RequestUndo();
            }
            
            // With no choices, Next(0) returns 0 and indexing the empty list throws before any
            // request is sent.
            ConstructionOrder placementchoice = choices[game.RandGenerator.Next(choices.Count)];
            messageManager.RequestPlaceTile(playerId, placementchoice.TileId, placementchoice.XPos, placementchoice.YPos, placementchoice.Orientation);
        }
        public void DoEndTurn(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            // Ending a turn offers no choices, so nothing is rehearsed first.
            messageManager.RequestEndTurn(playerId);
        }
    }
}
