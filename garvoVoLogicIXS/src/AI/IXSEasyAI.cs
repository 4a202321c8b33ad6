/*
 * Heuristic AI that picks prices, purchases and tile placements by estimating each tile's worth in
 * points to every player. It works on its own Game copy, refreshed by ValueCopy from the game it
 * is handed unless that game is itself a copy, and on an AIMessageManager bound to that copy. In
 * each phase IXSBaseAI.calculateValueOfAllPieces fills valueToEachPlayer and bestLocation, and
 * gold is turned into points through pointsPerGold for the personality and current round. Every
 * decision is checked against IXSBaseAI's list of legal choices, and an exception is thrown if it
 * is missing, before it goes to the message manager. Queued archivedOrders are replayed one per
 * construction call ahead of any fresh evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.TransportData;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.IXS.AI
{
    public class IXSEasyAI : IIXSAI
    {
        /// <summary>
        /// Row index into IXSBaseAI.aiParameters and pointsPerGold, so it must be below
        /// IXSBaseAI.NUM_PERSONALITIES.
        /// </summary>
        public int aiPersonality;
        private double[][] valueToEachPlayer; // valueToEachPlayer[playerIndex][landscapeIndex]
        /// <summary>
        /// Entries stay null until calculateValueOfAllPieces fills them; the purchasing and
        /// construction phases test for null to decide whether to recompute.
        /// </summary>
        private ConstructionOrder[][] bestLocation; // bestLocation[playerIndex][pieceIndex]
        /// <summary>
        /// Worth of one gold in points, computed as slope times the rounds left after round j, plus
        /// the intercept.
        /// </summary>
        private double[][] pointsPerGold; // pointsPerGold[aiPersonality][remainingRounds]
        private AIMessageManager aimm;
        private Game gameCopy;

        /// <summary>
        /// Array sizes come from the game at construction, so tile ids and player indices used
        /// later must fit these counts.
        /// </summary>
        public IXSEasyAI(Game game, int personalityNum)
        {
            aiPersonality = personalityNum;
            valueToEachPlayer = new double[game.Players.Count][];
            bestLocation = new ConstructionOrder[game.Players.Count][];
            for (int i = 0; i < game.Players.Count; i++)
            {
                valueToEachPlayer[i] = new double[game.LandscapeTiles.Count];
                bestLocation[i] = new ConstructionOrder[game.LandscapeTiles.Count];
            }
            pointsPerGold = new double[IXSBaseAI.NUM_PERSONALITIES][];
            for (int i = 0; i < IXSBaseAI.NUM_PERSONALITIES; i++)
            {
                pointsPerGold[i] = new double[game.Rounds.Count];
                for (int j = 0; j < game.Rounds.Count; j++)
                {
                    // Example with 6 rounds: round 0 gives slope*5+int, and the last round gives
                    // only int, so gold weighs more early in the game.
                    pointsPerGold[i][j] = IXSBaseAI.aiParameters[i, (int)IXSBaseAI.AI_PARAMETER.POINTS_PER_GOLD_SLOPE] * (game.Rounds.Count - j - 1) + IXSBaseAI.aiParameters[i, (int)IXSBaseAI.AI_PARAMETER.POINTS_PER_GOLD_INT];
                }
            }
            // regionStatistics is static, so constructing any IXSEasyAI replaces the list that
            // every instance sees.
            regionStatistics = new List<regionCompletion>();
            // The AI evaluates on this copy, so its trial placements never touch the live game.
            gameCopy = new Game(game);
            aimm = new AIMessageManager();
            aimm.game = gameCopy;
        }

        /// <summary>
        /// Asks for one price per offered slot, using estimated values, then lowers the prices when
        /// the total is above a round-dependent threshold or above this player's gold.
        /// </summary>
        public void DoSetPricePhase(Game gameOriginal, IIXSMessageManager messageManager, Guid playerId)
        {
            // Only a non-copy game is copied into gameCopy; when a copy is passed, gameCopy is
            // used as it stands.
            if (!gameOriginal.Copy)
            {
                gameOriginal.ValueCopy(gameCopy);
            }
            
            // p is this player's row in valueToEachPlayer and bestLocation.
            int p = gameCopy.PlayerGuidsSorted.IndexOf(playerId);
            List<List<int>> choices = IXSBaseAI.GetAllSetPricePhaseChoices(gameCopy, playerId);

            IXSBaseAI.calculateValueOfAllPieces(gameCopy, ref valueToEachPlayer, ref bestLocation, playerId, aiPersonality, aimm, false);
            
            double[] valueDeltas = new double[3];
            int[] estimatedPrices = new int[3];
            List<int> prices = new List<int>();
            int totalprice = 0;

            // Mean gold over all players, this one included, passed to the price estimator.
            double averageGold = 0;
            foreach (KeyValuePair<Guid, Player> kvp in gameCopy.Players)
            { averageGold += kvp.Value.Gold; }
            averageGold /= gameCopy.Players.Count;
            
            // Stays -1 unless CalculateQuickPricesAndDeltas marks a slot as the wanderer; that
            // slot then gets price -1 and is left out of totalprice.
            int wandererIndex = -1;

            // now account for ability to buy in current round
            double weightedPointsPerGold = pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex];
            // Each scoring with this id in the current or a later round adds 0.1 points per gold;
            // for example a base of 0.8 with two such scorings gives 1.0.
            int numIncomeScorings = 0;
            for (int round=gameCopy.CurrentRoundIndex; round<gameCopy.Rounds.Count; round++)
            {
                foreach (int scoringId in gameCopy.Rounds[round])
                {
                    if (gameCopy.RoundScorings[scoringId].Id == (int)ScoringType.ModernOlympicPrimeElephants)
                    { numIncomeScorings += 1; }
                }
            }
            weightedPointsPerGold += numIncomeScorings * 0.1;

            IXSBaseAI.CalculateQuickPricesAndDeltas(gameCopy, playerId, p, valueToEachPlayer, ref valueDeltas,
           ref estimatedPrices, ref wandererIndex, weightedPointsPerGold, averageGold, aiPersonality);

            
            
            
            // Each of the three slots gets a price of at least 1, except the wanderer slot.
            for (int slot = 0; slot < 3; slot++)
            {
                if (slot == wandererIndex)
                { prices.Add(-1); }
                else
                {
                    prices.Add(Math.Max(1, estimatedPrices[slot]));

                    totalprice += prices.Last();
                }
            }
            // Threshold grows linearly with the round: TOTAL_VAL_THRESH_INT plus
            // TOTAL_VAL_THRESH_SLOPE times the round index.
            double strategicGold = (IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_INT] + IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_SLOPE] * gameCopy.CurrentRoundIndex);
            if (totalprice > strategicGold)
            {
                // Half the scaled overshoot, truncated by the cast; with EXPENSIVE_FACTOR 1, total
                // 12 and threshold 8, each price is cut by 2.
                int num2Subtract = (int)((IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.EXPENSIVE_FACTOR] * (totalprice - strategicGold))/2);
                if (num2Subtract > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // A price that is too small for the full cut is dropped to 1 instead; a
                        // price of 1 or -1 is left alone, so totalprice keeps matching the list.
                        if (prices[i] >= 1 + num2Subtract)
                        {
                            prices[i] -= num2Subtract;
                            totalprice -= num2Subtract;
                        }
                        else { 
                            if(prices[i] > 1){
                                totalprice -= (prices[i]-1);
                                prices[i] = 1;}      
                        }
                    }
                }
            }
            // Takes 1 off every price above 1 until the total fits the player's gold, or until all
            // prices are 1.
            while (totalprice > gameCopy.Players[playerId].Gold && prices.Any(price => price > 1))
            {
                for (int i = 0; i < 3; i++)
                {
                    if (prices[i] > 1)
                    {
                        prices[i] -= 1;
                        totalprice -= 1;
                    }
                }
            }
            
            // The final list, including any -1 for the wanderer, must equal one of the legal price
            // combinations.
            if (!IXSBaseAI.listContainsIntList(choices, prices))
            {
                throw new Exception("Didn't see my price choice");
            }

            messageManager.RequestSetPrice(playerId, prices);
        }

        /// <summary>
        /// Entry type of the static regionStatistics list.
        /// </summary>
        public struct regionCompletion
        {
            public Guid playerId;
            public LandscapeType type;
            public int openEdges;
            public int roundsToGo;
            public int scrollTileId;
        }

        public static List<regionCompletion> regionStatistics; 

        /// <summary>
        /// Buys the tile with the highest net score, which is its value to this player minus its
        /// cost in points, plus a share of the best net value to the seller or to any player still
        /// to act.
        /// </summary>
        public void DoPurchasingPhase(Game gameOriginal, IIXSMessageManager messageManager, Guid playerId)
        {
            if (!gameOriginal.Copy)
            {
                gameOriginal.ValueCopy(gameCopy);
            }
            List<KeyValuePair<Guid, int>> choices = IXSBaseAI.GetAllPurchasingPhaseChoices(gameCopy, playerId);
            
            // With only one legal choice it is sent at once, with no valuation.
            if (choices.Count == 1)
            {
                messageManager.RequestPurchase(playerId, choices[0].Key, choices[0].Value);
                return;
            }
            
            int p = gameCopy.PlayerGuidsSorted.IndexOf(playerId);
            
            double maxScore = 0;
            Guid bestSeller = Guid.Empty;
            int bestTileId = -1;

            // Values are recomputed only when the first choice's tile has no stored location.
            if (bestLocation[p][choices[0].Value] == null)
            {
                IXSBaseAI.calculateValueOfAllPieces(gameCopy, ref valueToEachPlayer, ref bestLocation, playerId, aiPersonality, aimm, true);
            }
            
            // True for players after this one in PlayerOrder; this player maps to false.
            Dictionary<Guid, bool> isLaterInOrder = new Dictionary<Guid,bool>();
            foreach (Guid id in gameCopy.PlayerOrder)
            {
                isLaterInOrder.Add(id, (gameCopy.PlayerOrder.IndexOf(id) > gameCopy.PlayerOrder.IndexOf(playerId)));
            }

            // find the best piece for me, based on:
            //      what I can afford
            //      how well it would fit in my empire
            //      how well it would fit in anyone else's empire (that is yet to go)
            // Don't return until I have considered all available and affordable tiles
            foreach (KeyValuePair<Guid, int> kvp in choices)
            {
                if (kvp.Value < 0)
                { continue; } // don't want to assess the wanderer card
                Guid opponent = kvp.Key;
                int tileId = kvp.Value;
                
                double weightedPointsPerGold = pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex];
                double numIncomeScorings = 0;
                // Indexed by round, so more than six rounds would go out of range. Income scorings
                // in later rounds weigh more.
                double[] weightings = new double[] {0.55,0.55,0.75,0.95,1.15,1.35};
                for (int round=gameCopy.CurrentRoundIndex; round<gameCopy.Rounds.Count; round++)
                {
                    foreach (int scoringId in gameCopy.Rounds[round])
                    {
                        if (gameCopy.RoundScorings[scoringId].Id == (int)ScoringType.ModernOlympicPrimeElephants)
                        { numIncomeScorings += weightings[round]; }
                    }
                }
                weightedPointsPerGold += numIncomeScorings * 0.1;

                // TilePrices runs parallel to AvailableTiles, so the tile's position in the
                // seller's list gives its price.
                int cost = gameCopy.Players[opponent].TilePrices[gameCopy.Players[opponent].AvailableTiles.IndexOf(tileId)];
                double valueToMe = valueToEachPlayer[p][tileId] - cost * weightedPointsPerGold;
                double opponentMaxValue = 0;
                // Only the seller and players later in turn order count, and a negative net value
                // never counts because the maximum starts at 0.
                for (int q = 0; q < gameCopy.PlayerGuidsSorted.Count; q++)
                {
                    if ( opponent == gameCopy.PlayerGuidsSorted[q] || isLaterInOrder[gameCopy.PlayerGuidsSorted[q]])
                    {
                        opponentMaxValue = Math.Max(opponentMaxValue, valueToEachPlayer[q][tileId] - cost * weightedPointsPerGold);
                    }
                }
                // The denial value is shared over the other players; with 4 players, an opponent
                // maximum of 6 adds 2.
                valueToMe += opponentMaxValue / (gameCopy.PlayerGuidsSorted.Count - 1);
                if (valueToMe > maxScore)
                {
                    maxScore = valueToMe;
                    bestSeller = opponent;
                    bestTileId = tileId;
                }
            }

            // If no tile scores above 0, bestSeller stays empty and the pass choice is sent.
            if (!choices.Contains(new KeyValuePair<Guid,int>(bestSeller,bestTileId)))
            {
                throw new Exception("Didn't see my purchase choice");
            }

            messageManager.RequestPurchase(playerId, bestSeller, bestTileId);
        }

        /// <summary>
        /// Places tiles from the archived queue first; otherwise it places the remaining tile with
        /// the highest value at its stored best location.
        /// </summary>
        public void DoConstructionPhase(Game gameOriginal, IIXSMessageManager messageManager, Guid playerId, List<int> tilesToPlace)
        {
            ConstructionOrder bestLoc = new ConstructionOrder();
            // A queued order is sent as is, without refreshing gameCopy or checking it against
            // legal choices.
            if (archivedOrders.Count > 0)
            {
                bestLoc = archivedOrders[0];
                archivedOrders.RemoveAt(0);
                messageManager.RequestPlaceTile(playerId, bestLoc.TileId, bestLoc.XPos, bestLoc.YPos, bestLoc.Orientation);
                return;
            }

            if (!gameOriginal.Copy)
            {
                gameOriginal.ValueCopy(gameCopy);
            }

            List<ConstructionOrder> choices = IXSBaseAI.GetAllConstructionPhaseChoices(gameCopy, playerId, tilesToPlace, false);
            int p = gameCopy.PlayerGuidsSorted.IndexOf(playerId);
            
            // find the best piece for me, based on:
            //      what I can afford
            //      how well it would fit in my empire
            //      how well it would fit in anyone else's empire (that is yet to go)
            // Don't return until I have considered all available and affordable tiles
            if (gameCopy.Players[playerId].TilePlacementOrders.Count > 0 || bestLocation[p][tilesToPlace[0]] == null)
            {
                IXSBaseAI.calculateValueOfAllPieces(gameCopy, ref valueToEachPlayer, ref bestLocation, playerId, aiPersonality, aimm, true);
            }

            // Starts very low, so a tile is chosen even if every value is negative.
            double maxScore = -99999;
            
            bestLoc = new ConstructionOrder();

            // assess best location of all the best pieces for me
            foreach (int tileId in tilesToPlace)
            {
                if (valueToEachPlayer[p][tileId] > maxScore)
                {
                    maxScore = valueToEachPlayer[p][tileId];
                    bestLoc = bestLocation[p][tileId];
                    // TileId is set on bestLoc because the stored location is looked up by tile
                    // id.
                    bestLoc.TileId = tileId;
                }
            }

            // The chosen placement must be among the legal choices, or an exception is thrown.
            if (!IXSBaseAI.listContainsConstructionOrder(choices, bestLoc))
            {
                throw new Exception("Didn't see my construction choice");
            }

            messageManager.RequestPlaceTile(playerId, bestLoc.TileId, bestLoc.XPos, bestLoc.YPos, bestLoc.Orientation);
        }

        


        /// <summary>
        /// Queue read from the front by DoConstructionPhase, one order per call.
        /// </summary>
        private List<ConstructionOrder> archivedOrders = new List<ConstructionOrder>();
        /// <summary>
        /// Depth-first search over every legal placement of each remaining tile. It returns
        /// runningTotal plus the best score reachable and fills bestOrders with that sequence,
        /// first move first. The game is changed while a branch is scored and restored after it.
        /// </summary>
        private double IterateArchivedOrders(Game game, Guid playerId, List<int> tilesToPlace, double runningTotal, ref List<ConstructionOrder> bestOrders)
        {
            Player player = game.Players[playerId];
            
            // find the best piece for me, based on:
            //      what I can afford
            //      how well it would fit in my empire
            //      how well it would fit in anyone else's empire (that is yet to go)
            // Don't return until I have considered all available and affordable tiles

            List<ConstructionOrder> choices = IXSBaseAI.GetAllConstructionPhaseChoices(gameCopy, playerId, tilesToPlace, false);
      
            bool UndoThis = false;
            // Existing placement orders are applied through aimm before scoring and are undone
            // again just before returning.
            if (player.TilePlacementOrders.Count > 0)
            {
                UndoThis = true;
                aimm.PlacePriorConstructionOrders(playerId);
            }

            double maxScore = -99999;

            foreach (ConstructionOrder choice in choices)
            {
                double scoreTotal = 0;
                // A choice with negative XPos scores 0 and records no placement below.
                if (choice.XPos >= 0)
                {
                    scoreTotal = IXSBaseAI.incrementalFixedValueOfPiece(game, player, choice.TileId, aiPersonality) + IXSBaseAI.incrementalVariableValueOfPiece(game, player, choice.TileId, choice.XPos, choice.YPos, choice.Orientation, aiPersonality,false);
                }
                List<ConstructionOrder> bestChoice = new List<ConstructionOrder>();
                
                // Indents the trace by depth, counting the tiles already taken out of three.
                for (int i = 0; i < 3 - tilesToPlace.Count; i++) { Console.Write("    "); }
                Console.WriteLine("Tile {0} at {1},{2} o{3} is worth {4}", choice.TileId, choice.XPos,
                    choice.YPos, choice.Orientation, scoreTotal);
                // Recursion happens only while more than one tile remains, so the last tile ends
                // each branch.
                if (tilesToPlace.Count > 1)
                {
                    // Flattens the cell into a row-major index on a board 37 wide; for example
                    // X=2, Y=1 gives 39.
                    int index = choice.YPos * 37 + choice.XPos;
                    int orig = game.LandscapeTiles[choice.TileId].Orientation;
                    game.LandscapeTiles[choice.TileId].Orientation = choice.Orientation; // set the land tile's orientation
                    if (choice.XPos >= 0)
                    {
                        player.TilePlacementOrders.Add(new KeyValuePair<int, byte>(index,(byte)choice.TileId));  // this is set after the turn is resolved, so need to track it myself
                        game.LandscapeTiles[choice.TileId].Coordinate = new Coordinate{X=choice.XPos,Y=choice.YPos};  // set the land tile's coordinate
                    }
                    // The tile is taken out for the nested search and then added back at the end
                    // of the list, so the contents are restored although the order can change.
                    tilesToPlace.Remove(choice.TileId);
                    scoreTotal = IterateArchivedOrders(game, playerId, tilesToPlace, scoreTotal, ref bestChoice);
                    tilesToPlace.Add(choice.TileId);
                    if (choice.XPos >= 0)
                    { player.TilePlacementOrders.RemoveAt(player.TilePlacementOrders.Count - 1); } // undo the placement just done.
                    game.LandscapeTiles[choice.TileId].Orientation = orig; // reset the land tile's orientation
                }
                // The winning branch's sequence becomes bestOrders with this choice put in front.
                if (scoreTotal > maxScore)
                {
                    maxScore = scoreTotal;
                    bestOrders = bestChoice;
                    bestOrders.Insert(0, choice);
                }
            }
            if (UndoThis) { aimm.UndoPriorConstructionOrders(); }

            return runningTotal + maxScore;
        }

        /// <summary>
        /// Ends the turn with no other action.
        /// </summary>
        public void DoEndTurn(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            messageManager.RequestEndTurn(playerId);
        }
    }
}
