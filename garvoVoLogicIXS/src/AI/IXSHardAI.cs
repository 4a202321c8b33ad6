/*
 * Chooses moves for a tile auction game in three phases: price setting, buying and tile placement.
 * Pricing either bids estimated prices, trimmed by a personality threshold and by gold, or runs a
 * simultaneous Monte Carlo search that replays the round many times and picks prices by UCB
 * statistics. Buying and placing run a timed alpha-beta search with move ordering and killer
 * moves. Both searches act on gameCopy through an AIMessageManager that holds this instance,
 * restore it by undo or from gameOriginal, and share alpha, beta, thinkingPlayerScore, currDepth
 * and bestMoveChain. Leaf positions are scored by EvaluatePlayer and EvaluateGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.TransportData;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.IXS.Model.Actions;
using System.Diagnostics;
using garvoVo.Logic.IXS.Controller;

namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// Search state lives in instance fields that are reused across calls. Each top-level entry
    /// (TreeSearch or SimultaneousMonteCarlo on a non-copy game) resets them before searching, so
    /// the recursive calls must not be started from outside that entry.
    /// </summary>
    public class IXSHardAI : IIXSAI, IBaseAi
    {
        /// <summary>
        /// Indexed [player index in PlayerGuidsSorted][tile id]. It is filled by
        /// calculateValueOfAllPieces through a ref argument and read by the quick price estimate
        /// and by the buy and placement sort scores.
        /// </summary>
        private double[][] valueToEachPlayer;
        /// <summary>
        /// Same shape as valueToEachPlayer. The placement sort takes 2000 off any order that does
        /// not match the entry stored here for that tile.
        /// </summary>
        private ConstructionOrder[][] bestLocation;
        /// <summary>
        /// Indexed [personality][round index] and built once in the constructor. Gold is turned
        /// into points at this rate both in the quick bids and in EvaluatePlayer.
        /// </summary>
        private double[][] pointsPerGold;
        /// <summary>
        /// Selects the row of IXSBaseAI.aiParameters and of pointsPerGold used everywhere.
        /// DoSetPricePhase treats values above 99 as a request for Monte Carlo pricing in round
        /// index 5.
        /// </summary>
        public int aiPersonality = 0;
        /// <summary>
        /// Holds the placements that follow the first one in the best chain of the last search. The
        /// next non-copy TreeSearch calls send them first-in first-out without searching again.
        /// </summary>
        private List<ConstructionOrder> archivedOrders;
        /// <summary>
        /// Message manager bound to gameCopy and pointing back to this AI. It is created fresh at
        /// each top-level search, and every simulated or searched action goes through it.
        /// </summary>
        private AIMessageManager aimm;
        // Game state
        private Game gameCopy;
        /// <summary>
        /// Snapshot of the live game taken at each top-level search. Monte Carlo restores gameCopy
        /// from it after each simulation, and DoSetPricePhase compares round indices against it to
        /// tell when a simulated round has ended.
        /// </summary>
        private Game gameOriginal;

        /// <summary>
        /// The budget is set to ten seconds from the start of each top-level TreeSearch.
        /// SearchThroughMoves checks timeEnd before every move except the first.
        /// </summary>
        private DateTime timeStart, timeEnd;
        /// <summary>
        /// Once set, every search level stops trying further moves. The top level then falls back
        /// to the best sorted move and does not archive a placement chain.
        /// </summary>
        private bool timeDone;

        /// <summary>
        /// Static, so all instances share one list, and every constructor replaces it with an empty
        /// one.
        /// </summary>
        public static List<regionCompletion> regionStatistics;

        #region debug and speed controls
        /// <summary>
        /// When true, the final chosen chain and its score are sent to DisplayAIThinking.
        /// </summary>
        private bool display = false;
        /// <summary>
        /// When true, every searched move prints one indented line with its score and the current
        /// alpha and beta.
        /// </summary>
        private bool debugMode = false;
        /// <summary>
        /// When true, each move done and undone in the top few search levels is printed to the
        /// console.
        /// </summary>
        private bool superDebug = false;
        #endregion

        /// <summary>
        /// The tables are sized from this game's player and tile counts. Later calls index them by
        /// player index and tile id, so they assume a game of the same shape.
        /// </summary>
        public IXSHardAI(Game game)
        {
            archivedOrders = new List<ConstructionOrder>();
            gameOriginal = new Game();
            gameCopy = new Game();            
            aiPersonality = 0;

            valueToEachPlayer = new double[game.Players.Count][];
            bestLocation = new ConstructionOrder[game.Players.Count][];
            for (int i = 0; i < game.Players.Count; i++)
            {
                valueToEachPlayer[i] = new double[game.LandscapeTiles.Count];
                bestLocation[i] = new ConstructionOrder[game.LandscapeTiles.Count];
            }

            // One row per personality and one entry per round.
            pointsPerGold = new double[IXSBaseAI.NUM_PERSONALITIES][];
            for (int p = 0; p < IXSBaseAI.NUM_PERSONALITIES; p++)
            {
                pointsPerGold[p] = new double[game.Rounds.Count];
                for (int i = 0; i < game.Rounds.Count; i++)
                {
                    // Worked example with six rounds: round index 0 gets POINTS_PER_GOLD_SLOPE * 5
                    // + POINTS_PER_GOLD_INT, and the last round gets only POINTS_PER_GOLD_INT. Gold
                    // is worth more points the more rounds remain to spend it.
                    pointsPerGold[p][i] = IXSBaseAI.aiParameters[p, (int)IXSBaseAI.AI_PARAMETER.POINTS_PER_GOLD_SLOPE] * (game.Rounds.Count - i - 1) + IXSBaseAI.aiParameters[p, (int)IXSBaseAI.AI_PARAMETER.POINTS_PER_GOLD_INT];
                }
            }

            // Replaces the shared static list, so any statistics gathered by another instance are
            // dropped.
            regionStatistics = new List<regionCompletion>();
        }

        #region IIXSAI Members (top-level for each phase)
        #region Pricing
        /// <summary>
        /// Three cases. Inside a simulation, a finished round stops the simulation. Monte Carlo
        /// pricing is used inside simulations and for personalities above 99 in round index 5.
        /// Otherwise a single quick bid is built from estimated prices, lowered when the total is
        /// too high for the round or more than the player's gold, checked against the legal choices
        /// and sent.
        /// </summary>
        public void DoSetPricePhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {            
            // The copy has moved past the snapshot's round, so the simulated round is over. The
            // stop is requested on aimm, the manager driving the simulation, not on the
            // messageManager argument.
            if (game.Copy && game.CurrentRoundIndex != gameOriginal.CurrentRoundIndex)
            {
                // Round is over
                aimm.RequestAIStopContinuing();
            }
            else if ((aiPersonality > 99 && game.CurrentRoundIndex == 5) || game.Copy)
            {
                SimultaneousMonteCarlo(game, messageManager, playerId);
            }
            else
            {
                // Only the live game is copied here, with ValueCopy writing its values into the
                // existing gameCopy. Inside a simulation gameCopy already holds the simulated
                // state.
                if (!game.Copy)
                    game.ValueCopy(gameCopy);
                int thisPlayerIndex = gameCopy.PlayerGuidsSorted.IndexOf(playerId);
                List<List<int>> allChoices = IXSBaseAI.GetAllSetPricePhaseChoices(gameCopy, playerId);
                // Refreshes valueToEachPlayer and bestLocation through ref arguments. These tables
                // are reused later by the sort functions of the tree search.
                IXSBaseAI.calculateValueOfAllPieces(gameCopy, ref valueToEachPlayer, ref bestLocation, playerId, aiPersonality, aimm, false);

                double[] valueDeltas = new double[3];
                int[] estimatedPrices = new int[3];
                List<int> nextChoice = new List<int>();
                int totalChoice = 0;

                // Averaged over all players, the bidding player included, and handed to the price
                // estimate.
                double avgGoldAtStart = 0;
                foreach (KeyValuePair<Guid, Player> p in gameCopy.Players)
                    avgGoldAtStart += p.Value.Gold;
                avgGoldAtStart /= gameCopy.Players.Count;

                int zeroIndex = -1;
                double nextPointsPerGold = pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex];

                // Additional points here for any steuerruder, but only at the beginning since they'll hopefully be used up afterwards
                int numSteuerRoundsRemaining = 0;
                // Counts every remaining occurrence of the ModernOlympicPrimeElephants card, the
                // current round included. With two such occurrences left, gold is rated 0.20
                // points higher than the round's base rate.
                for (int i = gameCopy.CurrentRoundIndex; i < gameCopy.Rounds.Count; i++)
                {
                    foreach (int cp in gameCopy.Rounds[i])
                    {
                        if (gameCopy.RoundScorings[cp].Id == (int)(ScoringType.ModernOlympicPrimeElephants))
                            numSteuerRoundsRemaining++;
                    }
                }
                nextPointsPerGold += numSteuerRoundsRemaining * 0.10;

                // valueDeltas, estimatedPrices and zeroIndex are passed by ref and read
                // afterwards. zeroIndex marks the slot that gets -1, and stays -1 if no slot is
                // chosen.
                IXSBaseAI.CalculateQuickPricesAndDeltas(gameCopy, 
                    playerId, thisPlayerIndex, valueToEachPlayer, 
                    ref valueDeltas, ref estimatedPrices, ref zeroIndex, 
                    nextPointsPerGold, avgGoldAtStart, aiPersonality);

                // The zero slot gets -1 and does not count toward the total; other slots bid at
                // least 1. Estimates {3, 0, 5} with zeroIndex 0 give {-1, 1, 5} and a total of 6.
                for (int i = 0; i < 3; i++)
                {
                    if (i == zeroIndex)
                    {
                        nextChoice.Add(-1);
                    }
                    else
                    {
                        nextChoice.Add(Math.Max(1, estimatedPrices[i]));
                        totalChoice += nextChoice.Last();
                    }
                }

                // Subjective, but if you're going to bid more than 5-6 you're probably insane
                double maxAcceptableBid = IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_INT] + IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_SLOPE] * gameCopy.CurrentRoundIndex;
                // The threshold grows linearly with the round index. Only the part of the total
                // above it is reduced, by half of it scaled by EXPENSIVE_FACTOR and truncated.
                // With a total of 10, a threshold of 6 and a factor of 1, decAmount is 2.
                if (totalChoice > maxAcceptableBid)
                {
                    // Lie and bid low (and lying always has 0 - the problem with our estimation is that it can't verify chances to complete locations, so it assumes it's still possible)
                    int decAmount = (int)(IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.EXPENSIVE_FACTOR] * (totalChoice - maxAcceptableBid) / 2);
                    if (decAmount > 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // A slot that can absorb the full reduction loses decAmount. A slot
                            // between 2 and decAmount is cut to 1. Slots already at 1 or at -1 are
                            // left unchanged, so the total may still stay above the threshold.
                            if (nextChoice[i] >= 1 + decAmount)
                            {
                                nextChoice[i] -= decAmount;
                                totalChoice -= decAmount;
                            }
                            else if (nextChoice[i] > 1)
                            {
                                totalChoice -= nextChoice[i] - 1;
                                nextChoice[i] = 1;
                            }
                        }
                    }
                }

                // Check that we have enough money to pay what we bid
                while (totalChoice > gameCopy.Players[playerId].Gold)
                {
                    // Each pass lowers every slot above 1 by one until the total fits the player's
                    // gold. With {-1, 4, 3} and 5 gold, one pass gives {-1, 3, 2} and a total of
                    // 5.
                    for (int i = 0; i < 3; i++)
                    {
                        if (nextChoice[i] > 1)
                        {
                            nextChoice[i]--;
                            totalChoice--;
                        }
                    }
                }

                // The adjusted bid must match one of the legal choices exactly, element by
                // element. Otherwise the phase fails with an exception instead of sending an
                // illegal price.
                if (!IXSBaseAI.listContainsIntList(allChoices, nextChoice))
                    throw new Exception("Didn't see my price choice");

                // The bid goes to the caller's manager, not to aimm, because this branch only runs
                // for the live game.
                messageManager.RequestSetPrice(playerId, nextChoice);
            }
        }
        #endregion

        #region Purchasing
        /// <summary>
        /// Buying has no quick path. TreeSearch either searches it or, on a copy, extends the
        /// current search.
        /// </summary>
        public void DoPurchasingPhase(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            TreeSearch(game, messageManager, playerId);
        }
        #endregion

        #region Construction
        /// <summary>
        /// The placement options are read from the player's TilesToPlace in gameCopy inside the
        /// sort function, not from the tilesToPlace argument.
        /// </summary>
        public void DoConstructionPhase(Game game, IIXSMessageManager messageManager, Guid playerId, List<int> tilesToPlace)
        {
            TreeSearch(game, messageManager, playerId);
        }
        #endregion

        /// <summary>
        /// Ends the turn with no decision to make.
        /// </summary>
        public void DoEndTurn(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            messageManager.RequestEndTurn(playerId);
        }
        #endregion
        
        #region Alpha-Beta Stuff

        /// <summary>
        /// One record per region per player. scrollTileId is only meaningful for scroll regions, as
        /// its field comment says.
        /// </summary>
        public struct regionCompletion
        {
            public Guid playerId;
            public LandscapeType type;
            public int openEdges;
            public int roundsToGo;
            public int scrollTileId; // scroll only
        }

        // All the parameters for how far you'll go down the tree
        public const int MAX_DEPTH = 30;
        /// <summary>
        /// Scores stay far inside these bounds, because EvaluateGame rejects any raw score above
        /// 300 in size and multiplies by 20, so values stay within ±6000. An alpha still at -INF
        /// means no move ever improved it. Killers sort at SORT_KILLER plus their hit count, and
        /// every other move is capped below SORT_KILLER.
        /// </summary>
        public const int INF = 31000;
        public const int WIN = 30000;
        public const int SORT_KILLER = 25000;
        public const int SORT_PV = 29000;

        // Various AI variables
        private Guid thinkingPlayer;
        /// <summary>
        /// Position of thinkingPlayer in PlayerGuidsSorted. It picks the thinking player's
        /// statistics in the Monte Carlo arrays and the own-score slot in EvaluateGame.
        /// </summary>
        private int thinkingIndex;
        /// <summary>
        /// The search window is always kept from the thinking player's side. switchAlphaBeta flips
        /// it temporarily when an opponent's move is compared.
        /// </summary>
        private int alpha, beta;
        /// <summary>
        /// Result passed upward from the level just searched, in thinking-player terms. Child
        /// levels and leaf evaluations overwrite it.
        /// </summary>
        private int thinkingPlayerScore;
        // For displaying:
        private int currDepth;
        /// <summary>
        /// bestMoveChain[d] is the best move found at depth d. Entry 0 is played and the following
        /// entries feed archivedOrders.
        /// </summary>
        Move[] bestMoveChain;
        /// <summary>
        /// Two slots per depth. Slot 1 holds the most recent cutoff move and slot 0 the one it
        /// displaced. The extra two columns allow writes at currDepth + 1 from the deepest level.
        /// </summary>
        private Move[,] killerMove = new Move[2, MAX_DEPTH + 2];
        /// <summary>
        /// Cutoff hit counts matching killerMove. A killer sorts at SORT_KILLER plus this count, so
        /// the more often a killer has caused a cutoff, the earlier it is tried.
        /// </summary>
        private int[,] killerCounter = new int[2, MAX_DEPTH + 2];

        // Simultaneous stuff
        private double[][] averagePricingValue;
        /// <summary>
        /// Visits per price choice per player index. Together with averagePricingValue these form
        /// the statistics for UCB selection.
        /// </summary>
        private int[][] pricingCounts;
        /// <summary>
        /// Candidate price lists per player index. Each is built the first time that player prices
        /// in a search and kept for all later simulations.
        /// </summary>
        private List<int>[][] pricingChoices;
        /// <summary>
        /// Index of the current simulation. Its logarithm sets the exploration bonus in
        /// BestSimultaneousIndex.
        /// </summary>
        private int numSimulations; // for simulations
        /// <summary>
        /// Reset at the start of each simulation, so only the innermost finished level evaluates
        /// the game. The outer nested levels reuse that score.
        /// </summary>
        private bool alreadyScored; // for simulations
        /// <summary>
        /// Weight of the exploration term. Evaluations are scaled by 20, so a large constant is
        /// needed to compete with differences in average scores.
        /// </summary>
        private double simultaneousC = 2000; // tuning # for UCT, should be const... or at least a parameter

        #region move sorting
        // Returns true if both orders place the same tile at the same spot and orientation
        private bool SameConstructionOrder(ConstructionOrder c1, ConstructionOrder c2)
        {
            // A null on either side, both nulls included, counts as different. Blank killer moves
            // with no placement therefore never match a real order.
            if (c1 == null || c2 == null)
                return false;

            if (c1.Orientation != c2.Orientation)
                return false;

            if (c1.TileId != c2.TileId)
                return false;

            if (c1.XPos != c2.XPos)
                return false;

            if (c1.YPos != c2.YPos)
                return false;

            return true;
        }

        /// <summary>
        /// Compares placement, buy choice and price lists element by element. A move with no
        /// placement never equals anything, because SameConstructionOrder rejects nulls, so killer
        /// counts only grow for placement moves.
        /// </summary>
        private bool SameDataAs(Move move1, Move move2)
        {
            if (!SameConstructionOrder(move1.placingChoice, move2.placingChoice))
                return false;
            if (move1.buyingChoice.Key != move2.buyingChoice.Key)
                return false;
            if (move1.buyingChoice.Value != move2.buyingChoice.Value)
                return false;
            // Differs when exactly one side has a price list. When both lack one, the moves are
            // already equal on the fields checked above.
            if ((move1.pricingChoices == null) ^ (move2.pricingChoices == null))
                return false;
            if (move1.pricingChoices == null)
                return true;
            if (move1.pricingChoices.Count != move2.pricingChoices.Count)
                return false;
            for (int i = 0; i < move1.pricingChoices.Count; i++)
            {
                if (move1.pricingChoices[i] != move2.pricingChoices[i])
                    return false;
            }

            return true;
        }
        /// <summary>
        /// In-place Shell sort by sortScore, highest first. The gap list ends in 1, so the last
        /// pass is a plain insertion sort and the final order is fully sorted. Equal scores may
        /// change relative order.
        /// </summary>
        private void sortMoves(ref List<Move> moveList)
        {
            // Use shell sort:
            int n = moveList.Count;
            int[] gaps = new[] { 301, 132, 57, 23, 10, 4, 1 };
            for (int g = 0; g < gaps.Length; g++)
            {
                int gap = gaps[g];
                for (int i = gap; i < n; i++)
                {
                    Move temp = moveList[i];
                    int sortValue = moveList[i].sortScore;
                    int j;
                    // Shifts smaller scores forward by gap. With scores [1, 5] and gap 1, the 5
                    // moves to index 0.
                    for (j = i; j >= gap && moveList[j - gap].sortScore < sortValue; j -= gap)
                    {
                        moveList[j] = moveList[j - gap];
                    }
                    moveList[j] = temp;
                }
            }
        }
        #endregion
        #region printing
        private void printMove(Move move)
        {
            Console.Write(moveString(move));
        }

        /// <summary>
        /// Price moves list their values, and moves with no placement are shown as buys of Value
        /// from seller Key. Placement moves are shown only as "?".
        /// </summary>
        private string moveString(Move move)
        {
            string toReturn = "";

            if (move.pricingChoices != null)
            {
                toReturn = "Pricing ";
                foreach (int i in move.pricingChoices)
                    toReturn += i + " ";

                return toReturn;
            }
            else if (move.placingChoice == null)
            {
                return "Buying " + move.buyingChoice.Value + " from " + move.buyingChoice.Key;
            }
            else
            {
                return "?";
            }
        }

        /// <summary>
        /// Shows the first depth + 1 moves of the chain, capped at MAX_DEPTH. The top level passes
        /// depth 0, so only the chosen move is shown.
        /// </summary>
        private string moveChainString(int score, Move[] moveChain, int depth)
        {
            string toReturn;
            toReturn = "Move evaluation: " + score + "  ";

            for (int i = 0; i <= depth && i < MAX_DEPTH; i++)
                toReturn += moveString(moveChain[i]) + "  ";

            return toReturn;
        }
        #endregion
        /// <summary>
        /// Called after a beta cutoff, with currDepth already back at the level where the move was
        /// made. A repeat of either killer increments its counter. A new move shifts slot 1 into
        /// slot 0 and takes slot 1 with a count of 1.
        /// </summary>
        private void updateKillers(Move move)
        {
            if (SameDataAs(killerMove[1, currDepth], move))
                killerCounter[1, currDepth]++;
            else if (SameDataAs(killerMove[0, currDepth], move))
                killerCounter[0, currDepth]++;
            else
            {
                killerMove[0, currDepth] = killerMove[1, currDepth];
                killerCounter[0, currDepth] = killerCounter[1, currDepth];
                killerMove[1, currDepth] = move;
                killerCounter[1, currDepth] = 1;
            }
        }

        /// <summary>
        /// Rewrites the window and score from the other side: (alpha, beta) becomes (-beta, -alpha)
        /// and the score is negated. For example, (-5, 10) with score 3 becomes (-10, 5) with score
        /// -3. Calling it twice restores the original state.
        /// </summary>
        private void switchAlphaBeta()
        {
            int temp = alpha;
            alpha = -beta;
            beta = -temp;
            thinkingPlayerScore = -thinkingPlayerScore;
        }

        // Move getters
        #region get sorted moves
        private List<Move> sortedPricingPhaseMoves()
        {
            // The player at the front of the awaiting list is the one to move. The top-level
            // searches move the thinking player there before starting.
            Guid thisPlayer = gameCopy.AwaitingInputFromPlayers[0];
            List<Move> toReturn = new List<Move>();

            int thisPlayerIndex = gameCopy.PlayerGuidsSorted.IndexOf(thisPlayer);
            List<List<int>> allChoices = IXSBaseAI.GetAllSetPricePhaseChoices(gameCopy, thisPlayer);
            double[] valueDeltas = new double[3];
            int[] estimatedPrices = new int[3];
            List<int> nextChoice = new List<int>();

            int zeroIndex = -1;
            double avgGoldAtStart = 0;
            foreach (KeyValuePair<Guid, Player> p in gameCopy.Players)
                avgGoldAtStart += p.Value.Gold;
            avgGoldAtStart /= gameCopy.Players.Count;

            // Reuses valueToEachPlayer from the last quick pricing. The move order here depends on
            // that table being current for this game.
            IXSBaseAI.CalculateQuickPricesAndDeltas(gameCopy, thisPlayer, thisPlayerIndex, valueToEachPlayer, ref valueDeltas, ref estimatedPrices, ref zeroIndex, pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex], avgGoldAtStart, aiPersonality);

            foreach (List<int> l in allChoices)
            {
                int sortScore = 0;
                for (int i = 0; i < 3; i++)
                {
                    // Choosing -1 (zero) on a slot is favoured more the smaller that slot's
                    // value delta. Other choices lose 10 per unit of distance from the
                    // estimated price.
                    if (l[i] == -1)
                        sortScore += (int)(Math.Round(-20 * valueDeltas[i], 0));
                    else
                        sortScore -= 10 * Math.Abs(l[i] - estimatedPrices[i]);
                }

                // Every legal price list is kept; the score only orders them. Moves close to the
                // estimate are tried first.
                toReturn.Add(new Move() { pricingChoices = l, sortScore = sortScore });
            }
            sortMoves(ref toReturn);
            return toReturn;
        }

        /// <summary>
        /// Each buy scores 100 × (tile value in gold − seller's price). A tile worth 3 points at
        /// 1.5 points per gold with a price of 1 scores 100. Choices keyed by Guid.Empty score 0,
        /// so they sort above any buy valued below its price.
        /// </summary>
        private List<Move> sortedPurchasingPhaseMoves()
        {
            Guid thisPlayer = gameCopy.AwaitingInputFromPlayers[0];
            int thisPlayerIndex = gameCopy.PlayerGuidsSorted.IndexOf(thisPlayer);
            List<Move> toReturn = new List<Move>();

            List<KeyValuePair<Guid, int>> allChoices = IXSBaseAI.GetAllPurchasingPhaseChoices(gameCopy, thisPlayer);
            double avgP = pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex];

            // For each choice:
            foreach (KeyValuePair<Guid, int> p in allChoices)
            {
                int sortScore = 0;
                if (p.Key != Guid.Empty)
                {
                    Player seller = gameCopy.Players[p.Key];

                    // Relies on the seller's TilePrices lining up index for index with
                    // AvailableTiles.
                    sortScore = (int)(100 * (valueToEachPlayer[thisPlayerIndex][p.Value] / avgP - seller.TilePrices[seller.AvailableTiles.IndexOf(p.Value)]));
                }

                toReturn.Add(new Move() { buyingChoice = p, sortScore = sortScore });
            }

            sortMoves(ref toReturn);

            return toReturn;
        }

        /// <summary>
        /// Killer placements at this depth sort first. Other placements score 100 × tile value.
        /// Those with a negative XPos are pushed to -9999, and those not at the tile's stored best
        /// location lose 2000, so an off-board order that is also not the best location ends at
        /// -11999.
        /// </summary>
        private List<Move> sortedConstructionPhaseMoves()
        {
            Guid thisPlayer = gameCopy.AwaitingInputFromPlayers[0];
            int thisPlayerIndex = gameCopy.PlayerGuidsSorted.IndexOf(thisPlayer);
            List<Move> toReturn = new List<Move>();

            List<ConstructionOrder> choices = IXSBaseAI.GetAllConstructionPhaseChoices(gameCopy, thisPlayer, gameCopy.Players[thisPlayer].TilesToPlace, true);

            foreach (ConstructionOrder c in choices)
            {
                int sortValue;
                // If this is a killer move, place it up near the top
                if (SameConstructionOrder(c, killerMove[0, currDepth].placingChoice))
                {
                    sortValue = SORT_KILLER + killerCounter[0, currDepth];
                }
                else if (SameConstructionOrder(c, killerMove[1, currDepth].placingChoice))
                {
                    sortValue = SORT_KILLER + killerCounter[1, currDepth];
                }
                else
                {
                    sortValue = (int)(100 * valueToEachPlayer[thisPlayerIndex][c.TileId]);

                    // A negative XPos marks a placement the search treats as useless;
                    // SearchThroughMoves scores it as -WIN for the thinking player.
                    if (c.XPos < 0)
                        sortValue = -9999;

                    if (!SameConstructionOrder(c, bestLocation[thisPlayerIndex][c.TileId]))
                        sortValue -= 2000;

                    // Keeps strong non-killer moves from overtaking real killers in the sort.
                    if (sortValue >= SORT_KILLER)
                        sortValue = SORT_KILLER - 1;
                }

                toReturn.Add(new Move() { placingChoice = c, sortScore = sortValue });
            }

            sortMoves(ref toReturn);

            return toReturn;
        }
        #endregion
        #region heuristic

        /// <summary>
        /// Only mountain regions count. One broch scores 1 when complete and 1.5 otherwise, two
        /// score 3 or 3.5, and three or more score 6 whether complete or not.
        /// </summary>
        private double CumulativeBrochsScoring(Player player)
        {
            double pts = 0;

            foreach (Region r in player.Regions.Values)
            {
                if (r.LandscapeType != LandscapeType.Mountain)
                    continue;

                int brochs = r.LandscapeObjects[(int)LandscapeObjectType.Broch];

                if (brochs == 1)
                    pts += (r.IsComplete() ? 1 : BROCHS_IN_INCOMPLETE_1);
                else if (brochs == 2)
                    pts += (r.IsComplete() ? 3 : BROCHS_IN_INCOMPLETE_2);
                else if (brochs > 2)
                    pts += 6;
            }

            return pts;
        }

        /// <summary>
        /// The helper's score is taken as the number of animals next to farms, and the remaining
        /// animals count ANIMALS_WITHOUT_FARMS each. With 5 animals and a score of 3, the result is
        /// 3 + 0.5 × 2 = 4.
        /// </summary>
        private double FarmAnimalScoring(Player player, Game game)
        {
            int totalAnimals = player.LandscapeObjects[(int)LandscapeObjectType.Cattle] + player.LandscapeObjects[(int)LandscapeObjectType.Sheep];
            List<int> regCountingObject = new List<int>();
            int next = ActionController.GetScoreForAnimalsNextToFarms(player, game, regCountingObject);
            return next + ANIMALS_WITHOUT_FARMS * (totalAnimals - next);
        }

        /// <summary>
        /// Reuses the game's own scoring rule, with null as the last argument.
        /// </summary>
        private double ConnectedCowScoring(Player player, Game game)
        {
            return ActionController.GetScoreForCattleOnCastleRoad(game, player, null);
        }

        /// <summary>
        /// Only water regions count. A lighthouse with a ship scores 3. An incomplete region with
        /// only one of the two scores INCOMPLETE_LIGHTHOUSE_SHIP. A complete region holding only
        /// one of them scores nothing.
        /// </summary>
        private double LighthouseShipScoring(Player player)
        {
            double pts = 0;

            foreach (Region r in player.Regions.Values)
            {
                if (r.LandscapeType != LandscapeType.Water)
                    continue;

                if (r.LandscapeObjects[(int)LandscapeObjectType.Lighthouse] > 0)
                {
                    if (r.LandscapeObjects[(int)LandscapeObjectType.Ship] > 0)
                        pts += 3;
                    else if (!r.IsComplete())
                        pts += INCOMPLETE_LIGHTHOUSE_SHIP;
                }
                else if (r.LandscapeObjects[(int)LandscapeObjectType.Ship] > 0 && !r.IsComplete())
                    pts += INCOMPLETE_LIGHTHOUSE_SHIP;
            }

            return pts;
        }

        /// <summary>
        /// Reuses the game's castle-road scoring with null as the last argument, like
        /// ConnectedCowScoring.
        /// </summary>
        private double ConnectedRoadsScoring(Player player, Game game)
        {
            return ActionController.GetScoreForCastleRoadTile(game, player, null);
        }

        /// <summary>
        /// Each owned tile with a bonus must carry an EarnScorePerRessourcesAction, or the cast
        /// throws. The bonus is raised by the estimated completion of the tile's center region,
        /// divided by the number of objects required to get points per object, and multiplied by
        /// current objects plus expected future ones.
        /// </summary>
        private double ScrollScoring(Game game, Player player)
        {
            // Score for the player based on the number of rounds remaining (just how valuable each scroll is depends on the score)
            int turnsToUse = game.Rounds.Count - game.CurrentRoundIndex;

            double toReturn = 0;
            foreach (int tid in player.TileList)
            {
                if (game.LandscapeTiles[tid].BonusScore != null)
                {
                    EarnScorePerRessourcesAction scrollAction = (EarnScorePerRessourcesAction)game.LandscapeTiles[tid].BonusScore;
                    LandscapeObjectType scrollType = scrollAction.RessourceType;
                    int scrollRequired = scrollAction.RequiredRessourceAmount;
                    double scrollGain = scrollAction.GainedScore;

                    // Raises the gain by up to the estimated completion fraction. An estimate of
                    // 0.5 turns a gain of 4 into 6.
                    scrollGain *= (1 + IXSBaseAI.estimateCompletionPercentage(game, player.Regions[game.LandscapeTiles[tid].RegionIds[(int)Position.Center]], turnsToUse, aiPersonality));
                    double pointsPerScroll = scrollGain / scrollRequired;

                    // If we have nothing, approximate as some of us have zero and some of us have one?
                    double remainingObjects = player.LandscapeObjects[(int)scrollType] + (2 * IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.ACTIVELY_SEEKING_OBJECT_FACTOR] * IXSBaseAI.averageObjectsPerTile[(int)scrollType] * turnsToUse);
                    toReturn += pointsPerScroll * remainingObjects;
                }
            }
            return toReturn;
        }

        // Get a score for a player's score for their score-cards
        private double EvaluatePlayer(Player player)
        {
            // At game end only real points count, and leftover gold is worth a fixed 0.2 points.
            if (gameCopy.MetaGameInfos.GameEnded)
                return player.Score + player.Gold * 0.2; // treat gold as much less

            // Before the end the evaluation expects a round boundary, when a new price phase has
            // started.
            Debug.Assert(gameCopy.GamePhase == GamePhase.SetPricePhase);
            double playerScore = player.Score + player.Gold * pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex];
            // scoreCards[c] lists, for scoring card c, how many rounds from now each of its
            // remaining scorings happens. In round index 2, a card used in rounds 3 and 5 gets {1,
            // 3}, and its decayFactors become 4.
            List<int>[] scoreCards = new List<int>[4];
            for (int i = 0; i < 4; i++)
                scoreCards[i] = new List<int>();

            for (int i = gameCopy.CurrentRoundIndex; i < gameCopy.Rounds.Count; i++)
            {
                foreach (int n in gameCopy.Rounds[i])
                    scoreCards[n].Add(i - gameCopy.CurrentRoundIndex);
            }

            for (int i = 0; i < 4; i++)
            {
                // A card that does not score again adds nothing.
                double roundMultiplier = scoreCards[i].Count;
                if (roundMultiplier == 0)
                    continue;

                // The weights are indexed by absolute round index and grow toward the end of the
                // game. A card still scoring in rounds 3 and 5 gets a multiplier of 0.95 + 1.35 =
                // 2.3.
                double[] roundModifiers = { .55, .55, .75, .95, 1.15, 1.35 };
                roundMultiplier = 0;

                for (int j = gameCopy.CurrentRoundIndex; j < gameCopy.Rounds.Count; j++)
                    foreach (int n in gameCopy.Rounds[j])
                        if (n == i) roundMultiplier += roundModifiers[j];

                int decayFactors = 0;
                foreach (int j in scoreCards[i])
                    decayFactors += j;

                // Each case adds the card's current yield times roundMultiplier, plus a per-round
                // constant times decayFactors for the growth expected before its later scorings.
                // An unknown card id throws.
                switch (gameCopy.RoundScorings[i].Id)
                {
                    case (int)(ScoringType.ChildsCompetition):
                        playerScore += 2 * roundMultiplier * ActionController.NumSquaresOnMap(player, aimm)
                            + SQUARES_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.CrosswordCompetition):
                        playerScore += 1 * roundMultiplier * ActionController.GetCompletedRegions(player, 0, LandscapeType.None).Count
                            + ANY_COMPLETE_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ShepherdsCompetition):
                        playerScore += 1 * roundMultiplier * player.LandscapeObjects[(int)LandscapeObjectType.Sheep]
                            + SHEEP_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.MemoryCompetition):
                        playerScore += 3 * roundMultiplier * ActionController.GetCompletedRegions(player, 3, LandscapeType.None).Count
                            + SIZE_3_COMPLETE_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ThinkingSportCompetition):
                        playerScore += roundMultiplier * CumulativeBrochsScoring(player)
                            + BROCHS_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.EconomicSportCompetition):
                        // Counts the three building kinds. Full sets are the smallest count at 5
                        // points each, and the middle count adds INCOMPLETE_SET_OF_BUILDINGS each.
                        // Counts 2, 1 and 3 give min 1 and mid 2, so the card adds 5 + 3 points
                        // per unit of roundMultiplier.
                        int castle = player.LandscapeObjects[(int)LandscapeObjectType.Farm],
                            lh = player.LandscapeObjects[(int)LandscapeObjectType.Lighthouse],
                            buildings = player.LandscapeObjects[(int)LandscapeObjectType.Broch];

                        int minBuilding = Math.Min(castle, Math.Min(lh, buildings));
                        int maxBuilding = Math.Max(castle, Math.Max(lh, buildings));

                        int midBuilding = castle + lh + buildings - minBuilding - maxBuilding;

                        playerScore += 5 * roundMultiplier * minBuilding
                            + INCOMPLETE_SET_OF_BUILDINGS * roundMultiplier * midBuilding
                            + SET_OF_BUILDINGS_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ModernOlympicWhiKoCouncil):
                        // Majority points are a linear function of the whisky gap from
                        // DifferenceFromTop2OfResource, limited to at most 5 and at least 0, or 2
                        // with two players. A gap of -1 gives 1.74, raised to 2 in a two-player
                        // game.
                        double whicko = IXSBaseAI.DifferenceFromTop2OfResource(gameCopy, player, LandscapeObjectType.Whisky);
                        double royalpointswhicko = MOST_OBJECTS_INTERCEPT + MOST_OBJECTS_SLOPE * whicko;
                        royalpointswhicko = Math.Min(5, royalpointswhicko);
                        royalpointswhicko = Math.Max(gameCopy.Players.Count == 2 ? 2 : 0, royalpointswhicko);
                        playerScore += roundMultiplier * royalpointswhicko;
                        break;
                    case (int)(ScoringType.ModernOlympicSailorsCouncil):
                        double sailor = IXSBaseAI.DifferenceFromTop2OfResource(gameCopy, player, LandscapeObjectType.Ship);
                        double royalpointssailor = MOST_OBJECTS_INTERCEPT + MOST_OBJECTS_SLOPE * sailor;
                        royalpointssailor = Math.Min(5, royalpointssailor);
                        royalpointssailor = Math.Max(gameCopy.Players.Count == 2 ? 2 : 0, royalpointssailor);
                        playerScore += roundMultiplier * royalpointssailor;
                        break;
                    case (int)(ScoringType.ModernOlympicFarmerCouncil):
                        playerScore += roundMultiplier * FarmAnimalScoring(player, gameCopy) + FARM_ANIMALS_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ModernOlympicPrimeElephants):
                        // Uses LandscapeObjectType.COUNT as the resource, with the shared
                        // intercept and the smaller MOST_GOLD_SLOPE, so a gap changes these points
                        // far less than the whisky or ship cards.
                        double prime = IXSBaseAI.DifferenceFromTop2OfResource(gameCopy, player, LandscapeObjectType.COUNT);
                        double royalpointsprime = MOST_OBJECTS_INTERCEPT + MOST_GOLD_SLOPE * prime;
                        royalpointsprime = Math.Min(5, royalpointsprime);
                        royalpointsprime = Math.Max(gameCopy.Players.Count == 2 ? 2 : 0, royalpointsprime);
                        playerScore += roundMultiplier * royalpointsprime;
                        break;
                    case (int)(ScoringType.ModernOlympicGermanCouncil):
                        playerScore += roundMultiplier * ConnectedCowScoring(player, gameCopy)
                            + CONNECTED_COW_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ModernOlympicAlbertaCouncil):
                        playerScore += roundMultiplier * LighthouseShipScoring(player)
                            + LIGHTHOUSE_SHIP_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ModernOlympicIndianaCouncil):
                        playerScore += roundMultiplier * ConnectedRoadsScoring(player, gameCopy)
                            + CONNECTED_ROADS_POINTS_PER_ROUND * decayFactors;
                        break;
                    case (int)(ScoringType.ModernOlympicKievCouncil):
                        // No adjusting, just like what you have is fine
                        playerScore += roundMultiplier * ActionController.GetScoreForVerticalLines(gameCopy, player, aimm, VERTICAL_GROUP_OF_2)
                            + VERTICAL_POINTS_PER_ROUND * decayFactors;
                        break;
                    // Adds twice the predicted largest water region for each remaining scoring of
                    // this card, predicted for that many rounds ahead.
                    case (int)(ScoringType.RogueTraders):
                        foreach (int x in scoreCards[i])
                            playerScore += 2 * IXSBaseAI.LargestPredictedRegionOfType(gameCopy, player, LandscapeType.Water, x, aiPersonality);

                        break;
                    case (int)(ScoringType.GreenPioneers):
                        // Every mountain region contributes its weighted completed size for each
                        // remaining scoring of this card, twice.
                        foreach (Region ar in player.Regions.Values)
                        {
                            if (ar.LandscapeType != LandscapeType.Mountain)
                                continue;

                            foreach (int x in scoreCards[i])
                                playerScore += 2 * IXSBaseAI.WeightedCompletedRegionSize(gameCopy, ar, x, aiPersonality);
                        }
                        break;
                    default:
                        throw new Exception("Unknown score tile");
                }
            }

            // Scroll value is added once, whatever the scoring cards are.
            playerScore += ScrollScoring(gameCopy, player);

            // Each region with exactly one open edge adds a fixed personality bonus.
            foreach (Region r in player.Regions.Values)
            {
                if (r.OpenEdges == 1)
                    playerScore += IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.ONE_OPEN_EDGE];
            }
            return playerScore;
        }

        // Gets a score after the round ends
        private int EvaluateGame(bool onlyMyScore)
        {
            int heavyAdjust = 20; // to deal with integer rounding. do not make this too large, it may cause problems

            if (onlyMyScore)
                return (int)(heavyAdjust * EvaluatePlayer(gameCopy.Players[thinkingPlayer]));

            // Opponent heuristics
            double imScore = 0;
            List<double> opponentShares = new List<double>();
            for (int i = 0; i < gameCopy.PlayerGuidsSorted.Count; i++)
            {
                if (thinkingIndex == i)
                    imScore = EvaluatePlayer(gameCopy.Players[thinkingPlayer]);
                else
                    opponentShares.Add(EvaluatePlayer(gameCopy.Players[gameCopy.PlayerGuidsSorted[i]]));
            }
            // Sorts from highest to lowest, so the strongest opponent gets the largest weight.
            opponentShares.Sort(delegate(double s1, double s2) { return s2.CompareTo(s1); });

            // Saner opponent heuristics - weighted average if we have to take anything
            switch (opponentShares.Count)
            {
                case 1:
                    imScore -= opponentShares[0];
                    break;
                case 2:
                    imScore -= 0.7 * (opponentShares[0]);
                    imScore -= 0.3 * (opponentShares[1]);
                    break;
                case 3:
                    imScore -= 0.5 * (opponentShares[0]);
                    imScore -= 0.3 * (opponentShares[1]);
                    imScore -= 0.2 * (opponentShares[2]);
                    break;
                case 4:
                    imScore -= 0.4 * (opponentShares[0]);
                    imScore -= 0.3 * (opponentShares[1]);
                    imScore -= 0.2 * (opponentShares[2]);
                    imScore -= 0.1 * (opponentShares[3]);
                    break;
                default:
                    throw new Exception("Wrong number of opponents");
            }

            // An evaluation outside ±300 is treated as an error and throws, which keeps the scaled
            // scores far inside ±WIN.
            if (imScore > 300 || imScore < -300)
                throw new Exception("Evaluation?");

            return (int)(heavyAdjust * imScore);
        }

        /// <summary>
        /// Picks the price choice with the best mean plus an exploration bonus of simultaneousC ×
        /// sqrt(ln(numSimulations) / visits). Unvisited choices get 999999, and a later choice
        /// replaces the current best only if it is higher by more than 0.0001, so the first
        /// unvisited index wins. In simulation 1, ln(1) is 0 and the bonus vanishes.
        /// </summary>
        private int BestSimultaneousIndex(int playerIndex)
        {
            double bestPricing = -99999;
            int bestPricingIndex = -1;
            for (int i = 0; i < averagePricingValue[playerIndex].Length; i++)
            {
                double newValue = 999999;
                // If we've already visited this one + have a positive score for it..
                if (pricingCounts[playerIndex][i] > 0)
                    newValue = averagePricingValue[playerIndex][i] + (simultaneousC * Math.Sqrt(Math.Log(numSimulations) / pricingCounts[playerIndex][i]));

                if (newValue > bestPricing + 0.0001)
                {
                    bestPricing = newValue;
                    bestPricingIndex = i;
                }
            }

            return bestPricingIndex;
        }
        #endregion

        #region simultaneous monte carlo
        /// <summary>
        /// The non-copy call runs up to 15000 simulated rounds from one snapshot and then sends the
        /// thinking player's most visited price choice. The copy call plays one simulated round for
        /// the player at the front: it builds the candidate list once, picks a candidate by UCB,
        /// lets the other players price and everyone build, then records the scaled result as seen
        /// by that player.
        /// </summary>
        public void SimultaneousMonteCarlo(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            if (!game.Copy)
            {
                // Each player gets a slightly different game
                gameOriginal = new Game(game);
                gameCopy = new Game(gameOriginal);

                // Reset it to the front if we need to
                if (playerId != gameCopy.AwaitingInputFromPlayers[0])
                {
                    // Must be the only one awaiting input..
                    int temp = gameCopy.AwaitingInputFromPlayers.IndexOf(playerId);
                    gameCopy.AwaitingInputFromPlayers[temp] = gameCopy.AwaitingInputFromPlayers[0];
                    gameCopy.AwaitingInputFromPlayers[0] = playerId;
                }

                thinkingPlayer = playerId;
                thinkingIndex = game.PlayerGuidsSorted.IndexOf(thinkingPlayer);
                aimm = new AIMessageManager();
                aimm.Ai = this;
                aimm.game = gameCopy;

                bestMoveChain = new Move[MAX_DEPTH];

                // Blank killers at the root depth, so no stale move from an earlier search gets
                // killer priority.
                killerMove[0, 0] = killerMove[1, 0] = new Move();
                killerCounter[0, 0] = killerCounter[1, 0] = 0;

                alpha = -INF;
                beta = INF;
                currDepth = 0;

                // Hopefully unnecessary boilerplate
                averagePricingValue = new double[game.PlayerGuidsSorted.Count][];
                pricingCounts = new int[game.PlayerGuidsSorted.Count][];
                pricingChoices = new List<int>[game.PlayerGuidsSorted.Count][];

                int maxSimulations = 15000;
                // Early stopping is first checked after 55% of the budget, at simulation 8250.
                int interval = (int)(maxSimulations * 0.55);
                for (int numSim = 0; numSim < maxSimulations; numSim++)
                {
                    // Prices and the awaiting list are reset for each simulation, so every player
                    // decides again instead of replaying fixed choices.
                    ClearHiddenInformation(gameCopy);
                    aimm.RequestAIResumeContinuing();
                    alreadyScored = false;
                    numSimulations = numSim;

                    // Plays one round on gameCopy through aimm. The restore that follows gives the
                    // next simulation the same starting position.
                    SimultaneousMonteCarlo(gameCopy, aimm, playerId);
                    gameOriginal.ValueCopy(gameCopy);

                    if (numSim >= interval)
                    {
                        if (StopEarly(ref interval, numSim, maxSimulations, pricingCounts[thinkingIndex]))
                        {
                            break;
                        }
                    }
                }

                // Now play the best thing:
                int bestMove = -1;
                // Picks the most visited choice, not the one with the best mean. Ties go to the
                // lowest index because the comparison is strict.
                double bestVisits = -1;
                for (int i = 0; i < pricingCounts[thinkingIndex].Length; i++)
                {
                    if (pricingCounts[thinkingIndex][i] > bestVisits)
                    {
                        bestVisits = pricingCounts[thinkingIndex][i];
                        bestMove = i;
                    }
                }
                messageManager.RequestSetPrice(playerId, pricingChoices[thinkingIndex][bestMove]);
            }
            else
            {
                Guid thisPlayer = gameCopy.AwaitingInputFromPlayers[0];
                int thisPlayerIndex = gameCopy.PlayerGuidsSorted.IndexOf(thisPlayer);

                // Get all the pricing choices
                if (pricingChoices[thisPlayerIndex] == null)
                {
                    List<List<int>> allChoices = IXSBaseAI.GetAllSetPricePhaseChoices(gameCopy, playerId);
                    double[] valueDeltas = new double[3];
                    int[] estimatedPrices = new int[3];

                    double avgGoldAtStart = 0;
                    foreach (KeyValuePair<Guid, Player> p in gameCopy.Players)
                        avgGoldAtStart += p.Value.Gold;
                    avgGoldAtStart /= gameCopy.Players.Count;

                    int zeroIndex = -1;
                    IXSBaseAI.CalculateQuickPricesAndDeltas(gameCopy, 
                        playerId, thisPlayerIndex, valueToEachPlayer, 
                        ref valueDeltas, ref estimatedPrices, ref zeroIndex, 
                        pointsPerGold[aiPersonality][gameCopy.CurrentRoundIndex],
                        avgGoldAtStart, aiPersonality);

                    // Applies the same trimming as the quick bid but in one step. Estimates {4, 3,
                    // 5} with zeroIndex 1 total 9. A threshold of 6 and a factor of 1 give
                    // decAmount 1. With 5 gold, 9 − 2 = 7 adds (7 − 5) × 0.5 = 1 more, so each
                    // estimate drops by (int)2.5 = 2, giving {2, 1, 3}.
                    int totalChoice = 0;
                    double decAmount = 0;

                    for (int i = 0; i < 3; i++)
                    {
                        if (i != zeroIndex)
                            totalChoice += estimatedPrices[i];
                    }

                    // Subjective, but if you're going to bid more than <5-6> you're probably insane
                    double maxAcceptableBid = IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_INT] + IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.TOTAL_VAL_THRESH_SLOPE] * gameCopy.CurrentRoundIndex;
                    if (totalChoice > maxAcceptableBid)
                        decAmount = (int)(IXSBaseAI.aiParameters[aiPersonality, (int)IXSBaseAI.AI_PARAMETER.EXPENSIVE_FACTOR] * (totalChoice - maxAcceptableBid) / 2);

                    if (totalChoice - 2 * decAmount > gameCopy.Players[playerId].Gold)
                        decAmount += ((totalChoice - 2 * decAmount) - gameCopy.Players[playerId].Gold) * 0.5;

                    for (int i = 0; i < 3; i++)
                        estimatedPrices[i] -= (int)(decAmount + 0.5);

                    bool isContinuing = true;
                    int choiceDiff = 5;
                    while (isContinuing)
                    {
                        // Cropping of chocies
                        for (int i = allChoices.Count - 1; i >= 0; i--)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                if (allChoices[i][j] >= 0)
                                {
                                    int diff = allChoices[i][j] - estimatedPrices[j];
                                    // A choice is kept only if every non-zero slot lies within -5
                                    // to +choiceDiff of its estimated price. If fewer than 30
                                    // choices survive, the full list is rebuilt and the upper
                                    // bound is dropped.
                                    if (diff > choiceDiff || diff < -5)
                                    {
                                        allChoices.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        }

                        // Too few candidates survived. The full list is restored, the upper bound
                        // is widened to 999 and the estimates are halved, and the crop runs again
                        // with the -5 lower bound still applied.
                        if (allChoices.Count < MAX_DEPTH)
                        {
                            allChoices = IXSBaseAI.GetAllSetPricePhaseChoices(gameCopy, playerId);
                            choiceDiff = 999;
                            for (int i = 0; i < 3; i++)
                                estimatedPrices[i] /= 2;
                        }
                        else
                            isContinuing = false;
                    }

                    // Randomize it:
                    for (int i = 0; i < allChoices.Count; i++)
                    {
                        // Swaps each slot with a random slot from the game's generator. This way
                        // the first unvisited candidate that UCB picks is not always the same.
                        int j = game.RandGenerator.Next(allChoices.Count);

                        List<int> temp = allChoices[j];
                        allChoices[j] = allChoices[i];
                        allChoices[i] = temp;
                    }

                    // Make book-keeping lists for it:
                    pricingChoices[thisPlayerIndex] = new List<int>[allChoices.Count];
                    pricingCounts[thisPlayerIndex] = new int[allChoices.Count];
                    averagePricingValue[thisPlayerIndex] = new double[allChoices.Count];
                    for (int i = 0; i < allChoices.Count; i++)
                        pricingChoices[thisPlayerIndex][i] = allChoices[i];
                }

                // Prices for the player at the front are requested first. The loop below then lets
                // each remaining player choose in turn, each through a nested call.
                int nextPricingIndex = BestSimultaneousIndex(thisPlayerIndex);
                // Request the first one
                aimm.RequestSetPrice(thisPlayer, pricingChoices[thisPlayerIndex][nextPricingIndex]);
                while (gameCopy.GamePhase == GamePhase.SetPricePhase && !gameCopy.StopContinuing)
                {
                    DoSetPricePhase(gameCopy, aimm, gameCopy.AwaitingInputFromPlayers[0]);
                }

                // Construction inside the simulation goes through DoConstructionPhase and
                // therefore through the tree search.
                while (gameCopy.GamePhase == GamePhase.ConstructionPhase
                    && !gameCopy.StopContinuing)
                {
                    Guid turnPlayerId = gameCopy.AwaitingInputFromPlayers[0];
                    DoConstructionPhase(gameCopy, aimm, turnPlayerId, gameCopy.Players[turnPlayerId].TilesToPlace);
                }

                // Runs queued end-of-round actions on behalf of the first player in sorted order,
                // until none remain or the simulation is stopped or the game ends.
                while (gameCopy.RoundDescription.EnqueuedActions.Count > 0
                    && !gameCopy.StopContinuing && !gameCopy.MetaGameInfos.GameEnded)
                {
                    // Use any factions here
                    ActionController.DoFollowupAction(new IXSActionBase(), gameCopy, gameCopy.Players[gameCopy.PlayerGuidsSorted[0]], aimm);
                }

                // The innermost nested call scores the finished round once. Outer calls in the
                // same simulation reuse thinkingPlayerScore.
                if (!alreadyScored)
                {
                    thinkingPlayerScore = EvaluateGame(gameOriginal.GamePhase == GamePhase.ConstructionPhase);
                    alreadyScored = true;
                }

                // The result is stored from each player's own side: the thinking player gets the
                // score and everyone else its negation, so a score of 200 counts as -200 for
                // opponents.
                int averageMe = thinkingIndex == thisPlayerIndex ? thinkingPlayerScore : -thinkingPlayerScore;
                // Running mean update. A mean of 10 over 3 visits plus a result of 30 becomes (30
                // + 30) / 4 = 15.
                averagePricingValue[thisPlayerIndex][nextPricingIndex] = 
                    (averagePricingValue[thisPlayerIndex][nextPricingIndex] * pricingCounts[thisPlayerIndex][nextPricingIndex] + averageMe)
                    / (pricingCounts[thisPlayerIndex][nextPricingIndex] + 1);
                pricingCounts[thisPlayerIndex][nextPricingIndex]++;
            }
        }

        /// <summary>
        /// Stops once the lead of the most visited choice over the second reaches 60% of the
        /// simulations left, because the leader can then no longer be overtaken under that margin.
        /// Otherwise it schedules the next check closer as the lead grows. With 6750 left and a
        /// lead of 4000, delta is about 0.0051, so the next check is at 8250 + 34.4 + 1, truncated
        /// to 8285.
        /// </summary>
        private bool StopEarly(ref int nextCheck, int numSim, int maxSim, int[] counts)
        {
            if (numSim >= maxSim)
                return true;

            int maxChild = 0, nextMaxChild = 0;
            foreach (int c in counts)
            {
                if (c > maxChild)
                {
                    nextMaxChild = maxChild;
                    maxChild = c;
                }
                else if (c > nextMaxChild)
                {
                    nextMaxChild = c;
                }
            }

            double confidence = 0.6;
            double delta = (1.1f * (confidence - (double)(maxChild - nextMaxChild) / (maxSim - numSim))) / (1 + confidence);
            if (delta <= 0)
                return true;

            // If we haven't gone the right amount yet, say that
            nextCheck = (int)(numSim + delta * (maxSim - numSim) + 1);
            return false;
        }

        /// <summary>
        /// Clears every player's prices and appends any player missing from the awaiting list, in
        /// sorted order, behind those already waiting.
        /// </summary>
        private void ClearHiddenInformation(Game game)
        {
            // Replace other players' choices by phase...
            for (int i = 0; i < game.Players.Count; i++)
            {
                // This information is available to all.  Get rid of it, so that it isn't fixed
                game.Players[game.PlayerGuidsSorted[i]].TilePrices.Clear();

                if (!game.AwaitingInputFromPlayers.Contains(game.PlayerGuidsSorted[i]))
                    game.AwaitingInputFromPlayers.Add(game.PlayerGuidsSorted[i]);
            }
        }
        #endregion

        #region Alpha-Beta guts
        /// <summary>
        /// The non-copy call either sends the next archived placement or copies the game, runs the
        /// search under a ten-second budget and sends bestMoveChain[0]. The copy call sorts the
        /// moves of the player to move and searches them. The result is returned through
        /// thinkingPlayerScore, clamped to alpha on the thinking player's turn and to beta on
        /// others.
        /// </summary>
        public void TreeSearch(Game game, IIXSMessageManager messageManager, Guid playerId)
        {
            if (!game.Copy)
            {
                // The only non-copy that should do anything
                if (archivedOrders.Count > 0)
                {
                    ConstructionOrder toSend = archivedOrders[0];
                    archivedOrders.RemoveAt(0);

                    messageManager.RequestPlaceTile(playerId, toSend.TileId, toSend.XPos, toSend.YPos, toSend.Orientation);
                    return;
                }

                timeStart = DateTime.UtcNow;
                timeEnd = timeStart.AddSeconds(10);
                timeDone = false;

                // Each player gets a slightly different game
                gameOriginal = new Game(game);
                gameCopy = new Game(gameOriginal);

                // Prices are cleared in the price phase so the search does not treat current
                // prices as fixed.
                if (gameCopy.GamePhase == GamePhase.SetPricePhase)
                    ClearHiddenInformation(gameCopy);

                // Reset it to the front if we need to
                if (playerId != gameCopy.AwaitingInputFromPlayers[0])
                {
                    int temp = gameCopy.AwaitingInputFromPlayers.IndexOf(playerId);
                    gameCopy.AwaitingInputFromPlayers[temp] = gameCopy.AwaitingInputFromPlayers[0];
                    gameCopy.AwaitingInputFromPlayers[0] = playerId;
                }

                thinkingPlayer = playerId;
                thinkingIndex = game.PlayerGuidsSorted.IndexOf(thinkingPlayer);

                aimm = new AIMessageManager();
                aimm.Ai = this;
                aimm.game = gameCopy;

                bestMoveChain = new Move[MAX_DEPTH];

                killerMove[0, 0] = killerMove[1, 0] = new Move();
                killerCounter[0, 0] = killerCounter[1, 0] = 0;

                alpha = -INF;
                beta = INF;
                currDepth = 0;

                TreeSearch(gameCopy, aimm, playerId);
                aimm.RequestAIResumeContinuing();

                // An alpha still at ±INF means no move improved it. That is accepted only when the
                // time budget ran out.
                int estimatedScore = alpha;
                if (Math.Abs(estimatedScore) >= INF && !timeDone)
                    throw new Exception("Something went wrong with search");

                // Out of time before any score: the highest-sorted move is played instead.
                if (Math.Abs(estimatedScore) >= INF)
                {
                    // Ran out of time - filler
                    List<Move> moveList = new List<Move>();
                    switch (game.GamePhase)
                    {
                        case GamePhase.SetPricePhase:
                            moveList = sortedPricingPhaseMoves();
                            break;
                        case GamePhase.PurchasingPhase:
                            moveList = sortedPurchasingPhaseMoves();
                            break;
                        case GamePhase.ConstructionPhase:
                            moveList = sortedConstructionPhaseMoves();
                            break;
                        default:
                            throw new Exception("Unexpected move type");
                    }

                    // If it just somehow times out at the end of the list..
                    bestMoveChain[0] = moveList[0];
                }

                if (display)
                {
                    messageManager.DisplayAIThinking(" Final: " + moveChainString(estimatedScore, bestMoveChain, 0));
                }

                Move moveResult = bestMoveChain[0];
                if (archivedOrders.Count != 0)
                    throw new Exception("Old orders?");
                // Keep the rest of the placement chain for the following tiles
                for (int i = 1; !timeDone && game.GamePhase == GamePhase.ConstructionPhase
                    && i < game.Players[thinkingPlayer].TilesToPlace.Count; i++)
                    archivedOrders.Add(bestMoveChain[i].placingChoice);

                IXSBaseAI.RequestAppropriateAction(game, moveResult, playerId, messageManager);
            }
            else
            {
                List<Move> moveList = new List<Move>();
                // Starts below any possible score. Evaluations stay within ±6000 and a useless
                // move scores -WIN, so the first result always replaces it.
                thinkingPlayerScore = -WIN - 1000;

                // For all choices..
                switch (game.GamePhase)
                {
                    case GamePhase.SetPricePhase:
                        moveList = sortedPricingPhaseMoves();
                        break;
                    case GamePhase.PurchasingPhase:
                        moveList = sortedPurchasingPhaseMoves();
                        break;
                    case GamePhase.ConstructionPhase:
                        moveList = sortedConstructionPhaseMoves();
                        break;
                    default:
                        throw new Exception("Unexpected move type");
                }
                // A single legal move at the root is played without searching. Alpha is set to -2
                // so the top level does not mistake the result for a failed search.
                if (moveList.Count == 1 && currDepth == 0)
                {
                    bestMoveChain[0] = moveList[0];
                    alpha = thinkingPlayerScore = -2;
                }
                else
                {
                    SearchThroughMoves(moveList);

                    if (gameCopy.AwaitingInputFromPlayers[0] == thinkingPlayer)
                        thinkingPlayerScore = Math.Max(alpha, thinkingPlayerScore);
                    else
                        thinkingPlayerScore = Math.Min(beta, thinkingPlayerScore);
                }
            }
        }

        private void SearchThroughMoves(List<Move> moveList)
        {
            // Child-level killers are cleared for every new set of sibling moves, so they only
            // hold cutoffs found under the current move.
            killerMove[0, currDepth + 1] = killerMove[1, currDepth + 1] = new Move();
            killerCounter[0, currDepth + 1] = killerCounter[1, currDepth + 1] = 0;

            var thisPlayer = gameCopy.AwaitingInputFromPlayers[0];
            int numberOfMoves;
            // Opponents only try their highest-sorted move, which keeps the tree narrow. Only the
            // thinking player's moves are searched fully.
            if (thisPlayer == thinkingPlayer)
                numberOfMoves = moveList.Count; // Hard max
            else
                numberOfMoves = 1; // Soft limit -> AI is stupid

            for (int i = 0; i < numberOfMoves; i++)
            {
                if (timeDone)
                    break;

                // The clock is only checked after the first move, so each level tries at least one
                // move.
                if (i > 0 && DateTime.UtcNow > timeEnd)
                {
                    timeDone = true;
                    break;
                }

                Move nextMove = moveList[i];

                // Useless moves count as a loss:
                if (gameCopy.GamePhase == GamePhase.ConstructionPhase && nextMove.placingChoice.XPos < 0 && thisPlayer == thinkingPlayer)
                {
                    thinkingPlayerScore = -WIN;
                }
                else
                {
                    // Do move
                    if (superDebug && currDepth <= 4)
                    {
                        for (int j = 0; j < currDepth; j++) Console.Write("  ");
                        Console.Write("doing move ");
                        printMove(nextMove);
                        Console.WriteLine(" at depth {0}, {3} ({1} of {2})", currDepth, i, numberOfMoves, gameCopy.Players[thisPlayer].Name);
                    }

                    // The window and undo depth are saved so the child search can change them and
                    // this level can return to exactly this state.
                    int oldAlpha = alpha;
                    int oldBeta = beta;
                    int numberOfActionsToReturnTo = gameCopy.UndoActions.Count;
                    currDepth++;

                    IXSBaseAI.RequestAppropriateAction(gameCopy, nextMove, thisPlayer, aimm);
                    Debug.Assert(gameCopy.AwaitingInputFromPlayers.Count <= gameCopy.PlayerGuidsSorted.Count);

                    // The game ended or the simulated round was stopped, so the position is scored
                    // as a leaf. In the price phase one action is undone right away, before the
                    // general undo loop below.
                    if (gameCopy.MetaGameInfos.GameEnded)
                    {
                        thinkingPlayerScore = EvaluateGame(gameOriginal.GamePhase == GamePhase.ConstructionPhase);
                    }
                    else
                    {
                        if (gameCopy.StopContinuing || gameCopy.MetaGameInfos.GameEnded)
                        {
                            // Score it...
                            thinkingPlayerScore = EvaluateGame(gameOriginal.GamePhase == GamePhase.ConstructionPhase);
                            if (gameCopy.GamePhase == GamePhase.SetPricePhase)
                                aimm.RequestUndo();
                        }
                    }

                    // Restores this level's window after the child search changed it.
                    alpha = oldAlpha;
                    beta = oldBeta;

                    // Undo move
                    if (superDebug && currDepth <= 5)
                    {
                        for (int j = 0; j < currDepth - 1; j++) Console.Write("  ");
                        Console.Write("Undoing move ");
                        printMove(nextMove);
                        Console.WriteLine(" at depth {0}, {3} ({1} of {2})", currDepth - 1, i, numberOfMoves, gameCopy.Players[thisPlayer].Name);
                    }

                    // Undoes every action the move caused, including follow-up actions, until the
                    // undo stack is back to its saved size.
                    while (gameCopy.UndoActions.Count > numberOfActionsToReturnTo)
                        aimm.RequestUndo();
                    Debug.Assert(gameCopy.UndoActions.Count == numberOfActionsToReturnTo);
                    // Clears any stop raised by a leaf, so the next sibling move can continue past
                    // it.
                    aimm.RequestAIResumeContinuing();

                    // Make sure we're where we're supposed to be
                    Debug.Assert(gameCopy.AwaitingInputFromPlayers.Count <= gameCopy.PlayerGuidsSorted.Count);
                    Debug.Assert(gameCopy.AwaitingInputFromPlayers.Count == 0 || thisPlayer == gameCopy.AwaitingInputFromPlayers[0]);
                    currDepth--;
                }

                if (debugMode)
                {
                    string debugOutput = "";
                    for (int j = 0; j < currDepth; j++)
                        debugOutput += "   ";
                    debugOutput += (gameCopy.Players[thisPlayer].Name + " " + i + " " + moveString(nextMove) + " " + thinkingPlayerScore + " " + alpha + " " + beta);
                    Console.WriteLine(debugOutput);
                }

                if (timeDone)
                    break;

                // Switches to the mover's side for the comparison. With an opponent to move, a
                // window of (-100, 50) and a result of -200, the flipped score 200 exceeds the
                // flipped beta 100. This cuts off and returns 100, which flips back to -100 for
                // the thinking player.
                if (thinkingPlayer != thisPlayer)
                    switchAlphaBeta();

                // Beta cutoff: the move is recorded as a killer, the score is clamped to beta, and
                // the remaining siblings are skipped.
                if (thinkingPlayerScore >= beta)
                {
                    updateKillers(moveList[i]);
                    thinkingPlayerScore = beta;
                    if (thinkingPlayer != thisPlayer)
                        switchAlphaBeta();
                    break;
                }

                // A new best move at this depth is stored in the chain and raises alpha.
                if (thinkingPlayerScore > alpha)
                {
                    bestMoveChain[currDepth] = nextMove;
                    alpha = thinkingPlayerScore;
                }

                if (thinkingPlayer != thisPlayer)
                    switchAlphaBeta();
            }
        }
        #endregion
        #endregion

        #region coefficients
        // Sheep is about 1 pts/token (1.3)
        // Oasis is about 1.3pts/token
        // Get castles and roads asap
        // 1 pt for each one:
        private static readonly double SQUARES_POINTS_PER_ROUND = 1.3;
        // 1.3:
        private static readonly double ANY_COMPLETE_POINTS_PER_ROUND = 1.3; 
        // 0.8: probably not too much for it 
        private static readonly double SIZE_3_COMPLETE_POINTS_PER_ROUND = 0.8;
        // 0.7, low on sheeps, but not terrible
        private static readonly double SHEEP_POINTS_PER_ROUND = 0.7;
        // 0.8
        private static readonly double CONNECTED_COW_POINTS_PER_ROUND = 0.8;
        // 1.0
        private static readonly double BROCHS_POINTS_PER_ROUND = 1; 
        // Let's just say that all brochs will be completed - this has to adjust when the complete scoring is at zero, though
            // 1.5? only give the big points if they're completed...
            private static readonly double BROCHS_IN_INCOMPLETE_1 = 1.5;
            // 3.5? ""
            private static readonly double BROCHS_IN_INCOMPLETE_2 = 3.5; 
        // 1.5
        private static readonly double INCOMPLETE_SET_OF_BUILDINGS = 1.5;
        // 1.6, on second thought, these things mean that little else completes and the points for incomplete are pretty small
        private static readonly double SET_OF_BUILDINGS_POINTS_PER_ROUND = 1.6;
        
        // If whiskey is the only item there and no others are nearby, then any guy who gets whiskey will get 1st and second for 5pts...
        // Many of the most/2nd items are like that (4, 6, 7, 8, 9)
        // 2.9 intercept (0 -> 1st), 1.16 slope (1 -> 3rd in that case)
        private static readonly double MOST_OBJECTS_INTERCEPT = 2.9;
        /// <summary>
        /// Used with MOST_OBJECTS_INTERCEPT for the whisky and ship cards. Each unit of gap changes
        /// the estimate by 1.16 points before clamping.
        /// </summary>
        private static readonly double MOST_OBJECTS_SLOPE = 1.16;
        private static readonly double MOST_GOLD_INTERCEPT = 2.3;
        /// <summary>
        /// Used with MOST_OBJECTS_INTERCEPT for the ModernOlympicPrimeElephants card.
        /// </summary>
        private static readonly double MOST_GOLD_SLOPE = 0.13;
        // 1.0
        private static readonly double FARM_ANIMALS_POINTS_PER_ROUND = 1;
        // Important:
        private static readonly double ANIMALS_WITHOUT_FARMS = 0.5;
        // Lighthouses - with the new interpretation of how to score it's really good
        // 1.0
        private static readonly double LIGHTHOUSE_SHIP_POINTS_PER_ROUND = 1;
        /// <summary>
        /// Added for each incomplete water region that holds only a lighthouse or only a ship.
        /// </summary>
        private static readonly double INCOMPLETE_LIGHTHOUSE_SHIP = 0.7;
        // Roads:
        // 1.0
        private static readonly double CONNECTED_ROADS_POINTS_PER_ROUND = 1;
        // Vertical lines:
        private static readonly double VERTICAL_GROUP_OF_2 = 1.5;
        // 1.0
        private static readonly double VERTICAL_POINTS_PER_ROUND = 1;
        // Scrolls
        // 1.0
        private static readonly double SCROLL_POINTS_PER_ROUND = 1;
        #endregion
    }
}
