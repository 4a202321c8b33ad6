/*
 * Decision helpers for a computer player in a tile-laying game with a pricing phase, a purchasing
 * phase and a construction phase. They list every legal choice in each phase, turn a chosen Move
 * into a message-manager request, and score tiles so that prices and placements can be compared. A
 * static constructor fills aiParameters, one row of weights per personality, before any member
 * runs. Valuation goes from calculateValueOfAllPieces through incrementalTotalValueOfPiece, which
 * adds a fixed value to the best placement value, and its results feed
 * CalculateQuickPricesAndDeltas. Board cells are ints x + 37*y, and a cell holding 255 counts as
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.TransportData;
using garvoVo.Logic.IXS.Controller;
using Math = System.Math;
using System.Collections.Concurrent;
using System.Diagnostics;
using garvoVo.Logic.IXS.Model.Actions;
namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// All members are static, so no personality or game state is stored here: the personality
    /// arrives as a row index into aiParameters, and each call reads the live Game and Player
    /// objects passed to it.
    /// </summary>
    public static class IXSBaseAI
    {
        /// <summary>
        /// Holds one entry per landscape object type and is read with the same index as
        /// player.LandscapeObjects when scroll bonuses are scaled in
        /// incrementalVariableValueOfPiece. It therefore needs at least LandscapeObjectType.COUNT
        /// entries.
        /// </summary>
        public static readonly double[] averageObjectsPerTile = new double[] { 
            0.34, 0.37, 0.37, 0.2, 0.18, 0.18, 0.19, 0.09
        };
        /// <summary>
        /// Each offset moves from a cell to an edge neighbour: -37 is one row up, -1 one column
        /// left, +37 one row down and +1 one column right. Code pairs OFFSET4[i] with (Position)i
        /// and GetOppositePosition, so the entry order must match the Position order of the edges.
        /// </summary>
        public static readonly int[] OFFSET4 = new int[]{-37, -1, 37, 1};
        /// <summary>
        /// Holds the four edge offsets of OFFSET4 followed by the four diagonals: -38 and -36 lie
        /// in the row above, and 36 and 38 in the row below. The farm adjacency check in
        /// incrementalVariableValueOfPiece walks all eight.
        /// </summary>
        public static readonly int[] OFFSET8 = new int[]{-37, -1, 37, 1, -38, -36, 36, 38};
        /// <summary>
        /// Sets the number of rows in aiParameters, and loadParameters fills exactly this many rows
        /// from the parameter file.
        /// </summary>
        public static readonly int NUM_PERSONALITIES = 20;
        /// <summary>
        /// Row is the personality index and column is an AI_PARAMETER value. Most columns come
        /// straight from the file, while the object-value columns and the six cumulative whisky
        /// columns are derived by loadParameters.
        /// </summary>
        public static double[,] aiParameters = new double[NUM_PERSONALITIES, (int)AI_PARAMETER.NUM_AI_PARAMETERS];

        /// <summary>
        /// The static constructor runs before the first access to any member, so aiParameters is
        /// populated before any scoring method reads it.
        /// </summary>
        static IXSBaseAI()
        {
            //Load precomputed AI parameters
            String aiParams = "garvoVo.Logic.IXS.AI.aiParams.csv";
            // Passing true makes loadParameters read this name as an embedded resource of this
            // assembly rather than as a file on disk.
            loadParameters(aiParams, true);
        }

        /// <summary>
        /// Each choice holds three slot prices in which exactly one slot is -1, the slot not
        /// offered, and the other two are positive prices summing to at most the player's gold.
        /// With Gold = 3 the pairs are (1,1), (2,1) and (1,2), and the -1 goes into each of the
        /// three positions, giving 9 choices such as {-1,1,1} and {1,-1,1}. Gold below 2 yields an
        /// empty list.
        /// </summary>
        public static List<List<int>> GetAllSetPricePhaseChoices(Game game, Guid playerId)
        {
            //produce all permutations
            //{0,0,-1},{0,1,-1},{-1,0,0}
            List<List<int>> choices = new List<List<int>>();
            Player thinkingPlayer = game.Players[playerId];
            List<KeyValuePair<int, int>> pricePairs = new List<KeyValuePair<int, int>>();
            // i is the total of the two prices, so the outer loop caps their sum at the player's
            // gold.
            for (int i = 2; i <=  thinkingPlayer.Gold; i ++)
            {
                // j runs from 1 to i-1, so both prices are at least 1 and every split of the total
                // is listed.
                for (int j = 1; i-j > 0; j ++)
                {
                    pricePairs.Add(new KeyValuePair<int, int>(i -j, j));
                }
            }
            for (int s = 0; s < 3; s++)
            {
                foreach (KeyValuePair<int, int> prices in pricePairs)
                {
                    List<int> choice = new List<int>() { prices.Key, prices.Value };
                    // Insert shifts the existing entries right, so s selects which of the three
                    // slots gets the -1.
                    choice.Insert(s, -1);
                    choices.Add(choice);
                }
            }
            return choices;
        }

        /// <summary>
        /// Lists every tile the player can afford from opponents' offered slots, each as (seller
        /// id, tile id). A slot counts only if its price is above -1 and at most the player's gold.
        /// The (Guid.Empty, -1) entry stands for buying nothing, so the list is never empty even
        /// when nothing is affordable.
        /// </summary>
        public static List<KeyValuePair<Guid, int>> GetAllPurchasingPhaseChoices(Game game, Guid playerId)
        {
            List<KeyValuePair<Guid, int>> choices = new List<KeyValuePair<Guid, int>>();
            Player thinkingPlayer = game.Players[playerId];
            foreach (KeyValuePair<Guid, Player> otherPlayer in game.Players)
            {
                if (otherPlayer.Key == playerId) continue;
                for (int slot = 0; slot < 3; slot++)
                {
                    if (otherPlayer.Value.TilePrices[slot] > -1 && otherPlayer.Value.TilePrices[slot] <= thinkingPlayer.Gold)
                        choices.Add(new KeyValuePair<Guid, int>(otherPlayer.Key, otherPlayer.Value.AvailableTiles[slot]));
                }
            }
            //adding -1,-1
            choices.Add(new KeyValuePair<Guid, int>(Guid.Empty, -1));
            return choices;
        }

        /// <summary>
        /// Wraps TileController.GetAllChoices. When no legal placement exists it returns a single
        /// order with -1 coordinates and orientation for the first tile;
        /// incrementalTotalValueOfPiece detects that case by a negative XPos on the first entry. In
        /// that case tilesToPlace must hold at least one id.
        /// </summary>
        public static List<ConstructionOrder> GetAllConstructionPhaseChoices(Game game, Guid playerId, List<int> tilesToPlace,
            bool restrictPermutations = false)
        {
            List<ConstructionOrder> choices = TileController.GetAllChoices(game, playerId, tilesToPlace, restrictPermutations);
            if (choices.Count == 0)
                choices.Add(new ConstructionOrder{ Orientation = -1, TileId = tilesToPlace[0], XPos = -1, YPos = -1});
            return choices;
        }

        /// <summary>
        /// Reads only the Move field that matches the current phase: pricingChoices, buyingChoice
        /// or placingChoice. Any other phase throws, so a Move must be built for the phase the game
        /// is in when this is called.
        /// </summary>
        public static void RequestAppropriateAction(Game game, Move move, Guid playerId, IIXSMessageManager messageManager)
        {
            switch (game.GamePhase)
            {
                case GamePhase.SetPricePhase:
                    messageManager.RequestSetPrice(playerId, move.pricingChoices);
                    break;
                case GamePhase.PurchasingPhase:
                    messageManager.RequestPurchase(playerId, move.buyingChoice.Key, move.buyingChoice.Value);
                    break;
                case GamePhase.ConstructionPhase:
                    messageManager.RequestPlaceTile(playerId, move.placingChoice.TileId, move.placingChoice.XPos, move.placingChoice.YPos, move.placingChoice.Orientation);
                    break;
                default:
                    throw new Exception("Don't recognize game phase");
            }
        }

        //Determines the price we should choose based on current state and a parameter. Note: even if we have discount we still calculate the raw price
        //Weakness - doesn't take into account the fact that once we purchase something, the value changes (significantly)
        //Note: could have a lower sell price than other players
        public static void CalculateQuickPricesAndDeltas(Game game, Guid playerId, int myIndex,
            double[][] valueToEachPlayer, ref double[] valueDelta, ref int[] estimatedGoldValues, 
            ref int lowestValueDeltaIndex, double pointsPerGold, double averageGold, int aiPersonality)
        {
            // For each of the thinking player's three offered tiles, valueToMe is taken from this
            // player's row and maxValueToOthers is the highest value in any other row.
            // maxValueToOthers starts at 0, so opponents who value a tile below zero count as 0.
            // Values are converted from points to gold by dividing by pointsPerGold, and
            // lowestValueDeltaIndex ends at the slot whose delta is smallest.
            double[] valueToMe = new double[3];
            double[] maxValueToOthers = new double[3];
            double bestValueDelta = 999999999;
            double greedCoefficient = 1;
            // Greed only applies when the player's gold exceeds the average by more than
            // GOLD_THRESHOLD. For example, gold 12, average 8 and an exponent of 1 give a
            // coefficient of 1.5, raising every estimated price by half.
            if (game.Players[playerId].Gold - averageGold > aiParameters[aiPersonality, (int)AI_PARAMETER.GOLD_THRESHOLD])
                greedCoefficient = Math.Pow( game.Players[playerId].Gold / averageGold, aiParameters[aiPersonality, (int)AI_PARAMETER.GOLD_EXPONENT]);

            // Scales the player's position in PlayerOrder to the range 0 to 1. With four players,
            // the third in order (index 2) gets 2/3 and the first gets 0.
            double incrementPerPlayer = game.PlayerOrder.IndexOf(playerId) / (game.Players.Count - 1.0);
            double bonusPercentage = incrementPerPlayer * aiParameters[aiPersonality, (int)AI_PARAMETER.POSITION_FACTOR];
            // The same position bonus is added to both the own-value and the opponent-value
            // weights, so later players price every slot higher by the same proportion.
            double pricingCoefficient = aiParameters[aiPersonality, (int)AI_PARAMETER.PRICE_FACTOR_ME] + bonusPercentage;
            double incomingCoefficient = aiParameters[aiPersonality, (int)AI_PARAMETER.PRICE_FACTOR_OPP] + bonusPercentage;

            for (int i = 0; i < 3; i++)
            {
                for (int playerIndex = 0; playerIndex < valueToEachPlayer.Length; playerIndex++)
                {
                    int pieceId = game.Players[playerId].AvailableTiles[i];
                    if (playerIndex == myIndex)
                        valueToMe[i] = valueToEachPlayer[playerIndex][pieceId];
                    else if (valueToEachPlayer[playerIndex][pieceId] > maxValueToOthers[i])
                        maxValueToOthers[i] = valueToEachPlayer[playerIndex][pieceId];
                }
                // Scaling the opponents' value by 0.999 makes an equal valuation give a small
                // positive delta instead of exactly zero. For example, 6 points to me and 4 to the
                // best opponent with pointsPerGold 2 gives (6 - 3.996) / 2 = 1.002.
                valueDelta[i] = (valueToMe[i] - maxValueToOthers[i] *.999) / pointsPerGold;
                // Only a strictly lower delta replaces the best, so on ties the earliest slot
                // keeps the index.
                if (valueDelta[i] < bestValueDelta)
                {
                    bestValueDelta = valueDelta[i];
                    lowestValueDeltaIndex = i;
                }
                // Adding 0.5 before the int cast rounds non-negative prices to the nearest
                // integer. With greed 1, both weights 0.5, 6 and 4 points and pointsPerGold 2, the
                // price is (0.5*6 + 0.5*4) / 2 = 2.5, which rounds to 3.
                estimatedGoldValues[i] = (int)(greedCoefficient * (pricingCoefficient * valueToMe[i] + incomingCoefficient * maxValueToOthers[i]) / pointsPerGold + 0.5);
            }
        }

        /// <summary>
        /// Returns 1 for a region with no open edges and 0 when no turns remain. Otherwise it
        /// returns 1 - exp(-0.4 + slope*turnsToGo/(openEdges - 0.525)), which rises with more turns
        /// and falls with more open edges. The game and personality arguments do not affect the
        /// result.
        /// </summary>
        public static double estimateCompletionPercentage(Game game, int openEdges, LandscapeType regionType, int turnsToGo, int personality)
        {
            double slope;
            if (openEdges == 0) return 1;
            if (turnsToGo == 0) return 0;
            //What I would like to do is calculate the liklihood of there being a piece that fits in the region at the end to close it
            //I am going to try to model this as the probability that a piece in the deck contains 1, 2, 3, or 4 open edges of that type
            slope = -.10944;
         
            // Pasture uses a steeper negative slope than the default and Mountain a shallower one,
            // so for the same edges and turns a pasture is predicted to close more readily and a
            // mountain less readily.
            if (regionType == LandscapeType.Pasture)
                slope = -.14544;
            else if (regionType == LandscapeType.Mountain)
                slope = -.06726;
            
            // With the default slope, 2 open edges and 3 turns, the exponent is -0.4 -
            // 0.10944*3/1.475 ≈ -0.623, giving 1 - 0.537 ≈ 0.46. Math.Max keeps the result from
            // going negative.
            return Math.Max(0, 1-Math.Exp(-0.4 + slope * turnsToGo / (openEdges - 0.525)));
        }

        /// <summary>
        /// Takes the open edges and landscape type from an existing region, for callers that hold a
        /// Region rather than a predicted edge count.
        /// </summary>
        public static double estimateCompletionPercentage(Game game, Region region, int turnsToGo, int personality)
        {
            return estimateCompletionPercentage(game, region.OpenEdges, region.LandscapeType, turnsToGo, personality);

        }

        /// <summary>
        /// Returns the player's amount minus the mean of the two highest amounts across all
        /// players, the player included. LandscapeObjectType.COUNT selects gold instead of an
        /// object count. For gold of 10, 7 and 3, the player with 7 gets 7 - (10 + 7) / 2 = -1.5.
        /// </summary>
        public static double DifferenceFromTop2OfResource(Game game, Player player, LandscapeObjectType resource)
        {
            int top = 0;
            int secondTop = 0;
            //find the top 2
            foreach (Player otherPlayer in game.Players.Values)
            {
                if (resource == LandscapeObjectType.COUNT) // use gold
                {
                    // Using >= lets a tie for the top push the earlier top into second place, so
                    // two players tied at 10 give top 10 and second 10.
                    if (otherPlayer.Gold >= top)
                    {
                        secondTop = top;
                        top = otherPlayer.Gold;
                    }
                    else if (otherPlayer.Gold > secondTop)
                        secondTop = otherPlayer.Gold;
                }
                else
                {
                    if (otherPlayer.LandscapeObjects[(int)resource] >= top)
                    {
                        secondTop = top;
                        top = otherPlayer.LandscapeObjects[(int)resource];
                    }
                    else if (otherPlayer.LandscapeObjects[(int)resource] > secondTop)
                        secondTop = otherPlayer.LandscapeObjects[(int)resource];
                }
            }
            if (resource == LandscapeObjectType.COUNT)
                return player.Gold - (top + secondTop) * .5;
            else
                return player.LandscapeObjects[(int)resource] - (top + secondTop) *.5;
        }

        //We need to consider within the set whether the pieces fit together or if there is a way the region will be improved by improving the center or surrounding
        //we need to be sure we predict correctly for edges of the board
        private static double LargestPredictedRegionOfTypeIfPlaced(Game game, Player player, LandscapeType type, int turnsToGo, int tileId, int location, int personality)
        {
            // Predicts the best weighted, completion-adjusted size of a region of the given type
            // if pieceId were placed at location. It starts from the best existing region, raises
            // that to at least 1 when the tile's centre is of the type, and then checks each edge
            // region of the type after merging with its neighbours. The RogueTraders case compares
            // this result with LargestPredictedRegionOfType.
            double largest = LargestPredictedRegionOfType(game, player, type, turnsToGo, personality);
            //Check the chance to improve each region with this type
            if (largest < 1 && game.LandscapeTiles[tileId].LandscapeTypes[(int)Position.Center] == type)
                largest = 1;
            for (int i = 0; i < 4; i++)
            {
                if (game.LandscapeTiles[tileId].LandscapeTypes[i] != type)
                    continue;
                int numOpenEdges = NumOpenEdgesInRegionIfPlaced(game, player, game.LandscapeTiles[tileId], location, (Position)i);
                int numTiles = SizeOfRegionIfPlaced(game, player, game.LandscapeTiles[tileId], location, (Position)i);
                // Open edges add to the effective size through INCREASED_SIZE_FROM_INCOMPLETE. For
                // example, 3 tiles and 2 open edges with a weight of 0.5 give 4, and at a
                // completion chance of 0.46 this contributes about 1.84.
                double weightedSize = numTiles + numOpenEdges * aiParameters[personality, (int)AI_PARAMETER.INCREASED_SIZE_FROM_INCOMPLETE];
                double completionChance = estimateCompletionPercentage(game, numOpenEdges, type, turnsToGo, personality);
                if (weightedSize * completionChance > largest)
                    largest = weightedSize * completionChance;
            }
            return largest;
        }

        /// <summary>
        /// Takes the highest weighted size times completion chance over the player's regions of the
        /// given type, and returns 0 when the player has none.
        /// </summary>
        public static double LargestPredictedRegionOfType(Game game, Player player, LandscapeType type, int turnsToGo, int personality)
        {
            double largest = 0;
            foreach (Region region in player.Regions.Values)
            {
                if (region.LandscapeType != type)
                    continue;
                double weightedSize = region.TileIds.Count + region.OpenEdges * aiParameters[personality, (int)AI_PARAMETER.INCREASED_SIZE_FROM_INCOMPLETE];
                double completionChance = estimateCompletionPercentage(game, region, turnsToGo, personality);
                if (weightedSize * completionChance > largest)
                    largest = weightedSize * completionChance;
            }
            return largest;
        }

        /// <summary>
        /// Uses the same weighting as LargestPredictedRegionOfType but for one region: (tiles +
        /// open edges times the incomplete-size weight) times its chance to close within turnsToGo.
        /// </summary>
        public static double WeightedCompletedRegionSize(Game game, Region region, int turnsToGo, int personality)
        {
            double weightedSize = region.TileIds.Count + region.OpenEdges * aiParameters[personality, (int)AI_PARAMETER.INCREASED_SIZE_FROM_INCOMPLETE];
            return weightedSize * estimateCompletionPercentage(game, region, turnsToGo, personality);
        }

        /// <summary>
        /// Predicts the open edges of the tile region at regionPos after placement. Each tile edge
        /// in that region adds 1. The first contact with a neighbour region adds that region's open
        /// edges minus 2, because the tile edge and the neighbour edge both close. Each later
        /// contact with the same neighbour region subtracts 2. For example, a region on the top and
        /// right edges with a top neighbour holding 3 open edges and an empty right cell gives 1 +
        /// (3 - 2) + 1 = 3.
        /// </summary>
        private static int NumOpenEdgesInRegionIfPlaced(Game game, Player player, LandscapeTile tile, int location, Position regionPos)
        {
            // A central region on the tile counts as closed at once.
            if (regionPos == Position.Center && tile.hasCentralRegion())
                return 0;
            int regionId = tile.RegionIds[(int)regionPos];
            List<int> regionsConnectedAlready = new List<int>();
            int regionEdgesLeft = 0;
            for (int i = 0; i < 4; i++)
            {
                if (TileController.GetRegionId(tile, (Position)i) != regionId)
                    continue;

                regionEdgesLeft++;
                int neighbourLocation = location + OFFSET4[i];
                // An empty neighbour leaves the tile edge open, so only the +1 above applies.
                if (player.Tiles[neighbourLocation] == 255)
                    continue;
                LandscapeTile neighbourTile = game.LandscapeTiles[player.Tiles[neighbourLocation]];
                int neighbourRegionId = TileController.GetRegionId(neighbourTile, TileController.GetOppositePosition((Position)i));
                int regionConnectedTo = regionsConnectedAlready.IndexOf(neighbourRegionId);
                if (regionConnectedTo >= 0)
                {
                    regionEdgesLeft -= 2;
                }
                else
                {
                    regionsConnectedAlready.Add(neighbourRegionId);
                    regionEdgesLeft += player.Regions[neighbourRegionId].OpenEdges - 2;
                }
            }
            return regionEdgesLeft;
        }

        /// <summary>
        /// Counts the new tile plus the tile counts of each distinct neighbour region that the tile
        /// region at regionPos would join. The list makes sure a neighbour region touched through
        /// two edges is added once.
        /// </summary>
        private static int SizeOfRegionIfPlaced(Game game, Player player, LandscapeTile tile, int location, Position regionPos)
        {
            if (regionPos == Position.Center && tile.hasCentralRegion())
                return 1;
            int regionId = tile.RegionIds[(int)regionPos];
            List<int> regionsConnected = new List<int>();
            int numTiles = 1;
            for (int i = 0; i < 4; i++)
            {
                if (TileController.GetRegionId(tile, (Position)i) != regionId)
                    continue;

                int neighbourLocation = location + OFFSET4[i];
                if (player.Tiles[neighbourLocation] == 255)
                    continue;
                LandscapeTile neighbourTile = game.LandscapeTiles[player.Tiles[neighbourLocation]];
                int neighbourRegionId = TileController.GetRegionId(neighbourTile, TileController.GetOppositePosition((Position)i));
                if (!regionsConnected.Contains(neighbourRegionId))
                {
                    regionsConnected.Add(neighbourRegionId);
                    numTiles += player.Regions[neighbourRegionId].TileIds.Count;
                }
            }
            return numTiles;
        }

        /// <summary>
        /// Counts edge positions whose merged region would be exactly two tiles. Each edge position
        /// is checked separately, so a tile region spanning two edges adds once per edge.
        /// </summary>
        private static int numSize2RegionsCreated(Game game, Player player, LandscapeTile tile, int location)
        {
            int count = 0;
            for (int i = 0; i < 4; i++)
            {
                if (SizeOfRegionIfPlaced(game, player, tile, location, (Position)i) == 2)
                    count ++;
            }
            return count;
        }

        /// <summary>
        /// Adds to increasedValue, per resource type, the expected extra scroll score from placing
        /// pieceId at (x, y), and returns whether any scroll played a part. For each occupied
        /// neighbour, every scroll tile in its region is checked once. When the placement would
        /// lower the open edges, the rise in completion chance times GainedScore /
        /// RequiredRessourceAmount is added. For example, a chance going from 0.5 to 0.8 with 3
        /// points per 2 resources adds 0.45. The array accumulates, so the caller passes a zeroed
        /// one.
        /// </summary>
        private static bool helpedIncreaseScrollValue(Game game, Player player, int pieceId, int x, int y, 
            ref double[] increasedValue, int personality)
        {
            bool anyScrollsInvolved = false;
            List<int> hasBeenEvaluated = new List<int>();
            // Counts the rounds after the current one: with 6 rounds and index 2, 3 remain.
            int roundsLeft = game.Rounds.Count - game.CurrentRoundIndex - 1;
            int location = 37 * y + x;
            for (int i = 0; i < 4; i++)
            {
                int locationNeighbour = location + OFFSET4[i];
                if (player.Tiles[locationNeighbour] == 255)
                    continue;

                LandscapeTile neighbourTile = game.LandscapeTiles[player.Tiles[locationNeighbour]];
                int neighbourRegionId = TileController.GetRegionId(neighbourTile, TileController.GetOppositePosition((Position)i));
                
                foreach (int tileID in player.Regions[neighbourRegionId].TileIds)
                {
                    // hasBeenEvaluated stops a scroll tile from being counted twice when two
                    // neighbours share its region.
                    if (game.LandscapeTiles[tileID].BonusScore == null || hasBeenEvaluated.Contains(tileID))
                        continue;
                    hasBeenEvaluated.Add(tileID);
                    int neighbourOpenEdges = NumOpenEdgesInRegionIfPlaced(game, player, game.LandscapeTiles[pieceId], location, (Position)i);
                    if (neighbourOpenEdges < player.Regions[neighbourRegionId].OpenEdges)
                    {
                        anyScrollsInvolved = true;
                        double after = estimateCompletionPercentage(game, neighbourOpenEdges, player.Regions[neighbourRegionId].LandscapeType, roundsLeft, personality);
                        double before = estimateCompletionPercentage(game, player.Regions[neighbourRegionId], roundsLeft, personality);
                        // The cast throws InvalidCastException if a BonusScore is of any other
                        // action type.
                        EarnScorePerRessourcesAction scoreTile = (EarnScorePerRessourcesAction) game.LandscapeTiles[tileID].BonusScore;
                        increasedValue[(int)scoreTile.RessourceType] += (after-before) * scoreTile.GainedScore / scoreTile.RequiredRessourceAmount;
                    }
                }
            }
            // A scroll on the placed tile itself adds its full rate plus the chance of its centre
            // region closing, hence the 1 + completionPercentage factor.
            if (game.LandscapeTiles[pieceId].BonusScore != null)
            {
                anyScrollsInvolved = true;
                int numOpenEdges = NumOpenEdgesInRegionIfPlaced(game, player, game.LandscapeTiles[pieceId], location, Position.Center);
                double completionPercentage = estimateCompletionPercentage(game, numOpenEdges,
                    game.LandscapeTiles[pieceId].LandscapeTypes[(int)Position.Center], roundsLeft, personality);
                EarnScorePerRessourcesAction scoreTile = (EarnScorePerRessourcesAction)game.LandscapeTiles[pieceId].BonusScore;
                increasedValue[(int)scoreTile.RessourceType] += (1 + completionPercentage) * scoreTile.GainedScore / scoreTile.RequiredRessourceAmount;
            }
            return anyScrollsInvolved;
        }

        /// <summary>
        /// Counts edges where the placed tile and its occupied neighbour disagree about a road,
        /// meaning one side has a road and the facing side does not. Empty neighbours are skipped.
        /// incrementalVariableValueOfPiece multiplies the count by a round-dependent weight.
        /// </summary>
        private static int numDeadEndsCreated(Game game, Player player, int pieceId, int x, int y)
        {
            int count = 0;
            int location = 37 * y + x;
            for (int i = 0; i < 4; i++ )
            {
                if (TileController.GetRoadConnection(game.LandscapeTiles[pieceId], (Position)i))
                {
                    int neighbourLocation = location + OFFSET4[i];
                    int neighbourPiece = player.Tiles[neighbourLocation];
                    if (neighbourPiece == 255)
                        continue;
                    if (!TileController.GetRoadConnection(game.LandscapeTiles[neighbourPiece], 
                        TileController.GetOppositePosition((Position)i)))
                        count++;
                }
                else
                {
                    int neighbourLocation = location + OFFSET4[i];
                    int neighbourPiece = player.Tiles[neighbourLocation];
                    if (neighbourPiece == 255)
                        continue;
                    if (TileController.GetRoadConnection(game.LandscapeTiles[neighbourPiece],
                        TileController.GetOppositePosition((Position)i)))
                        count++;
                }
            }
            return count;
        }

        // minSize: the minimum number of tiles the region must have to count
        private static int NumRegionsThisTileCompletes(Game game, Player player, int pieceId, int x, int y, 
            ref int numImprovedRegions, LandscapeType onlyType, int minSize)
        {
            // Returns how many regions the tile would close that reach minSize tiles, and sets
            // numImprovedRegions to how many neighbour regions would lose open edges without
            // closing. The arrays hold one slot per edge. memberRegions is the tile's region id at
            // that edge. connectedId is the neighbour region id, or -99 for an empty cell, -98 for
            // a slot merged into an earlier one, or -97 for a neighbour of another type.
            // memberEdges and memberTiles collect the merged region's open edges and tile count in
            // the first slot that reaches it.
            int count = 0;
            int location = 37 * y + x;
            // Reset first, because the ref value comes from the caller and is only added to below.
            numImprovedRegions = 0; //number of regions already on the board that this new tile could increase
            LandscapeTile newTile = game.LandscapeTiles[pieceId];
            // A central region is closed inside the tile, so it counts as a completed one-tile
            // region when minSize allows it and the type matches. LandscapeType.None means any
            // type.
            if (minSize <= 1 && newTile.hasCentralRegion() && (onlyType == LandscapeType.None || newTile.LandscapeTypes[(int)Position.Center] == onlyType))
                count++;

            int[] connectedId = new int[4];
            int[] memberEdges = new int[4];
            int[] memberTiles = new int[4];
            int[] memberRegions = new int[4];
            for (int i = 0; i < 4; i++)
            {
                memberRegions[i] = TileController.GetRegionId(newTile, (Position)i);
                int locationNeighbour = location + OFFSET4[i];
                if (player.Tiles[locationNeighbour] != 255)
                {
                    LandscapeTile neighbourTile = game.LandscapeTiles[player.Tiles[locationNeighbour]];
                    connectedId[i] = TileController.GetRegionId(neighbourTile, TileController.GetOppositePosition((Position)i));

                    // A neighbour region of an excluded type is marked -97, so the final pass
                    // neither counts it as completed nor as improved.
                    if (onlyType != LandscapeType.None && (player.Regions[connectedId[i]].LandscapeType != onlyType))
                    {
                        connectedId[i] = -97;
                        continue;
                    }

                    // The contact closes one open edge of the neighbour region.
                    memberEdges[i]--;
                    bool alreadyContributesToRegion = false;
                    // Only the first earlier edge that belongs to the same tile region is
                    // examined, because of the break below, and that slot is the one into which
                    // this edge's data is folded.
                    for (int j = 0; j < i; j++)
                    {
                        if (memberRegions[j] == memberRegions[i])
                        {
                            // The same neighbour region reached through a second edge of the same
                            // tile region loses one more open edge, and this slot is emptied.
                            if (connectedId[j] == connectedId[i])
                            {
                                connectedId[i] = -98; //maintenance only
                                memberEdges[j]--;
                                memberEdges[i] = 0;
                                memberTiles[i] = 0;
                                alreadyContributesToRegion = true;
                            }
                            else if (connectedId[j] == -99) //also open edge
                                memberEdges[i]++;
                            else if (connectedId[j] >= 0)
                            {
                                numImprovedRegions++;
                                // The earlier edge's slot takes on this neighbour region's edges,
                                // less the one this contact closes, and tiles; this slot is cleared.
                                memberEdges[j] += player.Regions[connectedId[i]].OpenEdges - 1;
                                memberTiles[j] += player.Regions[connectedId[i]].TileIds.Count;
                                connectedId[i] = -98; //no longer contributing original information but pointing to another part of the array
                                memberEdges[i] = 0;
                                memberTiles[i] = 0;
                                alreadyContributesToRegion = true;
                            }
                            break;
                        }
                    }

                    // The slot has not been folded into an earlier slot, so it starts with the
                    // neighbour region's own open edges and tile count on top of the -1 for this
                    // contact.
                    if (!alreadyContributesToRegion)
                    {
                        memberEdges[i] += player.Regions[connectedId[i]].OpenEdges;
                        memberTiles[i] += player.Regions[connectedId[i]].TileIds.Count;
                    }
                }
                else
                {
                    // An empty neighbour keeps this tile edge open, and the edge is credited to
                    // the first earlier slot of the same tile region that holds a real neighbour
                    // region.
                    connectedId[i] = -99;
                    for (int j = 0; j < i; j++)
                    {
                        if (memberRegions[j] == memberRegions[i] && (connectedId[j] >= 0))
                        {
                            memberEdges[j]++;
                            break;
                        }
                    }
                }
            }
            // Suppose top and bottom are one tile region, region A above has 1 open edge and 2
            // tiles, and region B below has 1 open edge and 3 tiles. The top slot gets edges -1+1
            // = 0 and 2 tiles. The bottom slot folds into it, adding 1-1 edges, 3 tiles and one
            // improvement. So 0 edges and 5+1 tiles count one completed region.
            for (int i = 0; i < 4; i++)
            {
                if (connectedId[i] >= 0)
                {
                    Debug.Assert(memberEdges[i] >= 0);
                    if (memberEdges[i] == 0)
                    {
                        // The +1 counts the placed tile itself.
                        if (memberTiles[i] + 1 >= minSize)
                            count++;
                    }
                    else if (memberEdges[i] < player.Regions[connectedId[i]].OpenEdges)
                        numImprovedRegions++;
                }
            }
            return count;
        }
        

        //Calculate the value of every piece and every location given our opponents
        public static void calculateValueOfAllPieces(Game game, ref double[][] valueToEachPlayer, 
            ref ConstructionOrder[][] bestLocation, Guid thinkingPlayer, int thinkingPersonality, AIMessageManager aimm, bool onlyCurrentPlayer = false)
        {
            // The tiles to value depend on the phase. In construction they are the thinking
            // player's own tiles to place. Otherwise they are every player's offered tiles, and in
            // the purchasing phase only slots priced above 0.
            List<int> tiles = new List<int>();
            bool deregisterTilePlacementOrders;
            //required for incremental value
            if (game.GamePhase == GamePhase.ConstructionPhase)
            {
                foreach (int pieceId in game.Players[thinkingPlayer].TilesToPlace)
                    tiles.Add(pieceId);
            }
            else
            {
                foreach (Player otherPlayer in game.Players.Values)
                {
                    // IndexOf returns the first slot holding that id, so the price check uses that
                    // slot.
                    foreach (int pieceId in otherPlayer.AvailableTiles)
                        if (game.GamePhase == GamePhase.SetPricePhase || otherPlayer.TilePrices[otherPlayer.AvailableTiles.IndexOf(pieceId)] > 0)
                            tiles.Add(pieceId);
                }
            }

            deregisterTilePlacementOrders = false;
            // Pending placement orders of the thinking player are applied before valuing so values
            // reflect the board after them. UndoPriorConstructionOrders must run afterwards to
            // restore the board, and an exception in between would skip it.
            if (game.Players[thinkingPlayer].TilePlacementOrders.Count > 0)
            {
                deregisterTilePlacementOrders = true;
                aimm.PlacePriorConstructionOrders(thinkingPlayer);
            }

            foreach (int pieceId in tiles)
            {
                // Rows follow PlayerGuidsSorted order. Every row, opponents included, is scored
                // with the thinking player's personality, and each player's bestLocation entry
                // receives the placement chosen for that tile.
                for (int i = 0; i < valueToEachPlayer.Length; i++)
                {
                    if (onlyCurrentPlayer && game.PlayerGuidsSorted[i] != thinkingPlayer)
                        continue;
                    valueToEachPlayer[i][pieceId] = incrementalTotalValueOfPiece(game,
                        game.Players[game.PlayerGuidsSorted[i]], pieceId, ref bestLocation[i][pieceId], thinkingPersonality);
                }
            }

            if (deregisterTilePlacementOrders)
            {
                aimm.UndoPriorConstructionOrders();
            }

        }

        /// <summary>
        /// Adds the placement-independent value of the tile to the best placement value over every
        /// legal construction order. When no placement exists it returns -91 and sets
        /// bestConstruction to the fallback order from GetAllConstructionPhaseChoices.
        /// </summary>
        public static double incrementalTotalValueOfPiece(Game game, Player player, int pieceId, 
            ref ConstructionOrder bestConstruction, int thinkingPersonality)
        {
            double fixedValue = incrementalFixedValueOfPiece(game, player, pieceId, thinkingPersonality);
            // A placement must score above -99 to be recorded, so if none does, bestConstruction
            // keeps the value passed in and -99 is added to the fixed value.
            double bestVariableValue = -99;
            List<ConstructionOrder> choices = GetAllConstructionPhaseChoices(game, player.Id, new List<int>() { pieceId }, false);
            if (choices[0].XPos < 0)
            {
                Debug.Assert(choices.Count == 1);
                bestConstruction = choices[0];
                return -91; //send all the enhancers back - don't want them
            }
            foreach (ConstructionOrder choice in choices)
            {
                double variableValue = incrementalVariableValueOfPiece(game, player, 
                    pieceId, choice.XPos, choice.YPos, choice.Orientation, thinkingPersonality, false);
                if (variableValue > bestVariableValue)
                {
                    bestVariableValue = variableValue;
                    bestConstruction = choice;
                }
            }
            return fixedValue + bestVariableValue;
        }

        /// <summary>
        /// Sums what the tile is worth wherever it lands. The parts are a base value plus a
        /// per-round term, terms from each scoring card still due to score, the value of its
        /// objects given rounds left and the player's scrolls, and a whisky term. Unknown card ids
        /// throw, so each ScoringType needs a case here and in incrementalVariableValueOfPiece and
        /// evaluatePlayer.
        /// </summary>
        public static double incrementalFixedValueOfPiece(Game game, Player player, int pieceId, int personality)
        {
            LandscapeTile tileToBePlaced = game.LandscapeTiles[pieceId];
            double fixedValue = aiParameters[personality, (int)AI_PARAMETER.BASE_TILE_VALUE] + 
                aiParameters[personality, (int)AI_PARAMETER.BASE_PER_ROUND] * (game.Rounds.Count - game.CurrentRoundIndex - 1);
            //Figure out when each landscape type is predicted to arrive
            List<int>[] countdown = new List<int>[4];
            for (int i = 0; i < 4; i++)
                countdown[i] = new List<int>();
            // countdown[c] lists, in ascending order, how many rounds from now card c scores,
            // where game.Rounds[r] holds the card indices scoring in round r. With current round
            // 2, Rounds[2] = {0, 1} and Rounds[3] = {0}, countdown[0] is {0, 1} and countdown[1]
            // is {0}.
            for (int i = game.CurrentRoundIndex; i < game.Rounds.Count; i++)
            {
                foreach (int scoringCardIndex in game.Rounds[i])
                    countdown[scoringCardIndex].Add(i - game.CurrentRoundIndex);
            }

            for (int i = 0; i < 4; i++) //only consider the first 4 cards for now
            {
                if (countdown[i].Count == 0)
                    continue;
                double numUncertainty = countdown[i].Count;
                // numUncertainty sums the modifier of each remaining round, by absolute round
                // index, in which the card scores, so round indices must stay below 6. A card
                // scoring in rounds 2 and 4 gives 0.75 + 1.15 = 1.9.
                double[] uncertaintyModifier = { .55, .55, .75, .95, 1.15, 1.35};
                numUncertainty = 0;
                for (int j = game.CurrentRoundIndex; j < game.Rounds.Count; j++)
                {
                    foreach (int scoringCardIndex in game.Rounds[j])
                    {
                        if (scoringCardIndex == i)
                            numUncertainty += uncertaintyModifier[j];
                    }
                                        
                }
                double numCumulative = numUncertainty;
                // numCumulative drops the current round when the card scores now, since countdown
                // is ascending; in that example it becomes 1.9 - 0.75 = 1.15.
                if (countdown[i][0] == 0)
                    numCumulative -= uncertaintyModifier[game.CurrentRoundIndex];
                // This holds whenever the card is still due, since every modifier is positive.
                Debug.Assert(numUncertainty > 0);
                switch (game.RoundScorings[i].Id)
                {
                    case (int)ScoringType.ChildsCompetition: //ships and broch towns
                        break;
                    case (int)ScoringType.CrosswordCompetition:  //grain, rangers, and castles
                        break;
                    case (int)ScoringType.ShepherdsCompetition: //sheep
                        fixedValue += tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Sheep) * numUncertainty;
                        break;
                    case (int)ScoringType.MemoryCompetition: //USED: orchard
                        break;
                    case (int)ScoringType.ThinkingSportCompetition: //mid strength increasing value with number of brochs
                        fixedValue += tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Broch) * numUncertainty * aiParameters[personality, (int)AI_PARAMETER.PROGRESSIVE_BROCHS];
                        break;
                    case (int)ScoringType.EconomicSportCompetition: //Farm, Lighthouse, Broch
                        int numFarms = player.LandscapeObjects[(int)LandscapeObjectType.Farm];
                        int numLighthouses = player.LandscapeObjects[(int)LandscapeObjectType.Lighthouse];
                        int numBrochs = player.LandscapeObjects[(int)LandscapeObjectType.Broch];
                        int minCount = Math.Min(numFarms, Math.Min(numLighthouses, numBrochs));
                        int maxCount = Math.Max(numFarms, Math.Max(numLighthouses, numBrochs));
                        // For each of farm, lighthouse and broch on the tile, the player's count
                        // of that object is compared with the lowest and highest of the three.
                        // Lowest and also highest means all are equal and adds
                        // CONTRIBUTE_SET_OF_3. Lowest but not highest adds 5 minus that weight.
                        // Between the two adds the weight scaled by numCumulative. At the highest
                        // but not the lowest adds nothing. For example, farms 1, lighthouses 2 and
                        // brochs 2 with a farm tile give numUncertainty times (5 - weight).
                        if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0)
                        {
                            if (numFarms == minCount)//if in first place, don't give a boost if in clear second but a high boost otherwise
                                fixedValue += numUncertainty * (numFarms == maxCount ?
                                    aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3] : 5 - aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3]);
                            else if (numFarms < maxCount)//improving fourth place to third (or later), will not increase the prize so incentivise without this boost
                                fixedValue += numCumulative * aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3];
                        }
                        if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Lighthouse) > 0)
                        {
                            if (numLighthouses == minCount)//if in first place, don't give a boost if in clear second but a high boost otherwise
                                fixedValue += numUncertainty * (numLighthouses == maxCount ?
                                    aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3] : 5 - aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3]);
                            else if (numLighthouses < maxCount)//improving fourth place to third (or later), will not increase the prize so incentivise without this boost
                                fixedValue += numCumulative * aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3];
                            
                        }
                        if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Broch) > 0)
                        {
                            if (numBrochs == minCount)//if in first place, don't give a boost if in clear second but a high boost otherwise
                                fixedValue += numUncertainty * (numBrochs == maxCount ?
                                    aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3] : 5 - aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3]);
                            else if (numBrochs < maxCount)//improving fourth place to third (or later), will not increase the prize so incentivise without this boost
                                fixedValue += numCumulative * aiParameters[personality, (int)AI_PARAMETER.CONTRIBUTE_SET_OF_3];
                            
                        }
                        
                        break;
                    case (int)ScoringType.ModernOlympicWhiKoCouncil: // Whiskies
                        int numWhisky = tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (numWhisky > 0)
                        {
                            //crazy logistic to penalize objects that wouldn't most likely gain any points
                            double diff = DifferenceFromTop2OfResource(game, player, LandscapeObjectType.Whisky);
                            // The value per object is the derivative of a logistic curve in the
                            // player's gap to the two leaders, L(1 - L) times the slope. With
                            // intercept 0, slope 1 and gap 0, L = 0.5 and the derivative is 0.25.
                            // Four players, numUncertainty 1.9 and one whisky then add 0.25*5*1.9
                            // = 2.375.
                            double logisticCurve = 1.0 / (1 + Math.Exp(-aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_INT] - aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_WHISKY_SHIPS] * diff));
                            double logisticDeriv = logisticCurve * (1 - logisticCurve) * aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_WHISKY_SHIPS];
                            // A player more than 1.6 behind the two leaders gets double weight.
                            if (diff < -1.6)
                                logisticDeriv *= 2;

                            //assumption: two or four people only
                            int multiplier = game.Players.Count < 3 ? 3 : 5;
                            fixedValue += numUncertainty * multiplier * logisticDeriv * numWhisky;
                        }
                        break;
                    case (int)ScoringType.ModernOlympicSailorsCouncil: //Ships
                        int numShips = tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Ship);
                        if (numShips > 0)
                        {
                            //crazy logistic to penalize objects that wouldn't most likely gain any points
                            double diff = DifferenceFromTop2OfResource(game, player, LandscapeObjectType.Ship);
                            // Ship objects use the same logistic weighting as the whisky card, on
                            // the player's gap in ship count.
                            double logisticCurve = 1.0 / (1 + Math.Exp(-aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_INT] - aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_WHISKY_SHIPS] * diff));                                                       
                            double logisticDeriv = logisticCurve * (1 - logisticCurve) * aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_WHISKY_SHIPS];
                            //Special room for grabbing
                            if (diff < -1.6)
                                logisticDeriv *= 2;
                            //assumption: two or four people only
                            int multiplier = game.Players.Count < 3 ? 3 : 5;
                            fixedValue += numUncertainty * multiplier * logisticDeriv * numShips;

                        }
                        break;
                    case (int)ScoringType.ModernOlympicFarmerCouncil: //each region improved one point
                        break;
                    case (int)ScoringType.ModernOlympicPrimeElephants: //Whisky 1 and 2 points per round remaining but no comparison against
                        int numWhisky2 = tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (numWhisky2 > 0)
                        {
                            // sum weights each whisky by how many rounds away each scoring is: two
                            // whisky and countdown {0, 2} give 2*0 + 2*2 = 4. The logistic here
                            // uses the gold gap and the gold slope, doubles below -9.9, and is not
                            // scaled by numUncertainty.
                            int sum = 0;
                            foreach(int round in countdown[i])
                                sum += numWhisky2 * round;
                            double diff = DifferenceFromTop2OfResource(game, player, LandscapeObjectType.COUNT);
                            double logisticCurve = 1.0 / (1 + Math.Exp(-aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_INT] - aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_GOLD] * diff));
                            double logisticDeriv = logisticCurve * (1 - logisticCurve) * aiParameters[personality, (int)AI_PARAMETER.LOGISTIC_SLOPE_GOLD];
                            if (diff < -9.9)
                                logisticDeriv *= 2;

                            //assumption: two or four people only
                            int multiplier = game.Players.Count < 3 ? 3 : 5;
                            fixedValue += multiplier * logisticDeriv * sum;
                        }
                        break;
                    case (int)ScoringType.ModernOlympicGermanCouncil: //Fountains
                        break;
                    case (int)ScoringType.ModernOlympicAlbertaCouncil: //Lighthouse and ships
                        break;
                    case (int)ScoringType.ModernOlympicIndianaCouncil: //rangers with respect to castles
                        break;
                    case (int)ScoringType.ModernOlympicKievCouncil: // multiple discrete pots of points
                        break;
                    case (int)ScoringType.RogueTraders: //1 point per water region we can complete
                        break;
                    case (int)ScoringType.GreenPioneers: // rangers with respect to farms
                        break;
                    default:
                        throw new Exception("Unknown score tile");

                }
            }
            //we want the tiles to not necessarily be separate from the trees on the island
            double[] estimatedObjectsLeft = new double[(int)LandscapeObjectType.COUNT];
            int roundsLeft = game.Rounds.Count - game.CurrentRoundIndex - 1;
            for (int i = 0; i < estimatedObjectsLeft.Length; i++)
            {
                // Reads LandscapeObjectType.COUNT consecutive columns starting at the sheep
                // column, so those AI_PARAMETER entries must stay contiguous and follow the object
                // type order.
                estimatedObjectsLeft[i] =  aiParameters[personality, (int)AI_PARAMETER.BASE_VALUE_OBJECTS_PER_ROUND_SHEEP + i] * roundsLeft;
            }
            //"multiplier" for increasing closeness to scrolls
            
            foreach (int tile in player.TileList)
            {
                // Each scroll the player already owns raises the value of its resource by
                // GainedScore times (1 + the completion chance of its centre region) divided by
                // RequiredRessourceAmount. For example, 2 points per 3 resources at a chance of
                // 0.5 add 2*1.5/3 = 1 per object.
                if (game.LandscapeTiles[tile].BonusScore != null)
                {
                    EarnScorePerRessourcesAction action = (EarnScorePerRessourcesAction)game.LandscapeTiles[tile].BonusScore;
                    LandscapeObjectType resource = action.RessourceType;
                    int needed = action.RequiredRessourceAmount;
                    double score = action.GainedScore;
                    
                    score *= (1 + estimateCompletionPercentage(game, player.Regions[game.LandscapeTiles[tile].RegionIds[(int)Position.Center]],
                        roundsLeft, personality));
                    estimatedObjectsLeft[(int)resource] += score / needed;
                }
            }
            for (int i = 0; i < estimatedObjectsLeft.Length; i++)
            {
                fixedValue += estimatedObjectsLeft[i] * tileToBePlaced.GetAllLandscapeObjects((LandscapeObjectType)i);
            }

            // Adding roundsLeft to the zero-rounds column picks the precomputed cumulative whisky
            // value for that many rounds, so roundsLeft must lie between 0 and 5.
            fixedValue += aiParameters[personality, (int)AI_PARAMETER.CUMULATIVE_VALUE_OF_WHISKY_0_ROUNDS_TO_GO + roundsLeft]*tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Whisky);
            return fixedValue;
        }

        //dependance upon location, especially x and y
        public static double incrementalVariableValueOfPiece(Game game, Player player, 
            int pieceId, int x, int y, int orientation, int personality, bool printFactor = false)
        {
            // Scores what depends on where and how the tile is placed: shapes formed, regions
            // closed or improved, animal and road links, columns, water regions, scroll gains and
            // road dead ends. The shared tile's Orientation is set to the candidate so edge
            // lookups see the rotated tile, and it is restored just before returning.
            LandscapeTile tileToBePlaced = game.LandscapeTiles[pieceId];
            int originalOrientation = tileToBePlaced.Orientation;
            tileToBePlaced.Orientation = orientation;
            //find locations of each neighbouring tile
            int location = x + 37 * y;
            // Neighbour cells for the 37-wide layout, where a row up is -37. Only some have
            // bounds checks, and later OFFSET lookups assume the cell is not on the board edge.
            int topLeft = location - 38; // top left neighbour
            int top = location - 37; // top neighbour
            int topRight = location - 36; // top right neighbour
            int left = location - 1; // left neighbour
            int right = location + 1; // right neighbour
            int bottomLeft = location + 36; // bottom left neighbour
            int bottom = location + 37; // bottom neighbour
            int bottomRight = location + 38; // bottom right neighbour
            // Only the index range is checked, so a cell on the left or right edge of a row can
            // read a cell in the next or previous row.
            bool topLeftOccupied =  topLeft >= 0 && (player.Tiles[topLeft] != 255);
            bool topOccupied = top >= 0 && (player.Tiles[top] != 255);
            bool topRightOccupied = topRight >= 0 && (player.Tiles[topRight] != 255);
            bool leftOccupied = left >= 0 && (player.Tiles[left] != 255);
            bool rightOccupied = right < player.Tiles.Length && (player.Tiles[right] != 255);
            bool bottomLeftOccupied = bottomLeft < player.Tiles.Length && (player.Tiles[bottomLeft] != 255);
            bool bottomOccupied = bottom < player.Tiles.Length && (player.Tiles[bottom] != 255);
            bool bottomRightOccupied = bottomRight < player.Tiles.Length && (player.Tiles[bottomRight] != 255);

            double modifier = 0;

            // countdown, numUncertainty and numCumulative are built the same way as in
            // incrementalFixedValueOfPiece.
            List<int>[] countdown = new List<int>[4];
            for (int i = 0; i < 4; i++) //consider the first four only
                countdown[i] = new List<int>();
            for (int i = game.CurrentRoundIndex; i < game.Rounds.Count; i++)
            {
                foreach (int scoringCardIndex in game.Rounds[i])
                {
                    countdown[scoringCardIndex].Add(i - game.CurrentRoundIndex);
                }
            }

            for (int i = 0; i < 4; i++)
            {
                if (countdown[i].Count == 0)
                    continue;

                double numUncertainty = countdown[i].Count;
                double[] uncertaintyModifier = { .55, .55, .75, .95, 1.15, 1.35 };
                numUncertainty = 0;
                for (int j = game.CurrentRoundIndex; j < game.Rounds.Count; j++)
                {
                    foreach (int scoringCardIndex in game.Rounds[j])
                    {
                        if (scoringCardIndex == i)
                            numUncertainty += uncertaintyModifier[j];
                    }

                }
                double numCumulative = numUncertainty;
                if (countdown[i][0] == 0)
                    numCumulative -= uncertaintyModifier[game.CurrentRoundIndex];
                Debug.Assert(numUncertainty > 0);

                switch (game.RoundScorings[i].Id) 
                {
                    case (int)ScoringType.ChildsCompetition: //ship regions and townships
                        int score = 0;
                        // Each test is a 2x2 square that this tile completes with three occupied
                        // cells around one corner. With the top-left, top and left cells occupied,
                        // score is 1 and the card adds (2 - NEW_L_SHAPE) times numUncertainty.
                        if (topLeftOccupied && topOccupied && leftOccupied)
                            score++;
                        if (topRightOccupied && topOccupied && rightOccupied)
                            score++;
                        if (bottomLeftOccupied && bottomOccupied && leftOccupied)
                            score++;
                        if (bottomRightOccupied && bottomOccupied && rightOccupied)
                            score++;
                        if (score > 0)
                            modifier += (2 - aiParameters[personality, (int)AI_PARAMETER.NEW_L_SHAPE]) * numUncertainty * score; 
                        else
                        {
                            int occupiedSides = 0;
                            if (rightOccupied)
                                occupiedSides++;
                            if (topOccupied)
                                occupiedSides++;
                            if (leftOccupied)
                                occupiedSides++;
                            if (bottomOccupied)
                                occupiedSides++;
                            // With no square completed, touching two or more edge neighbours earns
                            // the smaller L-shape credit, and otherwise the lone-tile credit, both
                            // scaled by numCumulative.
                            if (occupiedSides > 1)
                                modifier += aiParameters[personality, (int)AI_PARAMETER.NEW_L_SHAPE] * numCumulative;
                            else
                                modifier += aiParameters[personality, (int)AI_PARAMETER.NEW_LONE_TILE] * numCumulative; 
                        }
                        break;
                    case (int)ScoringType.CrosswordCompetition:  //grain, rangers, and castles
                        int numImprovedRegions = 0;
                        // Counts closed regions of any type and any size, plus partial credit for
                        // neighbour regions left with fewer open edges.
                        int numRegions = NumRegionsThisTileCompletes(game, player, pieceId, x, y, ref numImprovedRegions, LandscapeType.None, 0);
                        modifier += numRegions * numUncertainty + numImprovedRegions * aiParameters[personality, (int)AI_PARAMETER.REDUCE_OPEN_EDGES];
                        break;
                    case (int)ScoringType.ShepherdsCompetition: //sheep
                        break;
                    case (int)ScoringType.MemoryCompetition: //USED: orchard
                        int numImprovedRegions2 = 0;
                        // Only closed regions of at least 3 tiles count here, worth 3 each, and
                        // two-tile regions formed reduce the total through SIZE_2_REGION_FACTOR.
                        int numRegions2 = NumRegionsThisTileCompletes(game, player, pieceId, x, y, ref numImprovedRegions2, LandscapeType.None, 3);
                        int numDoubles = numSize2RegionsCreated(game, player, tileToBePlaced, location);
                        modifier += 3 * (numRegions2 - numDoubles * aiParameters[personality, (int)AI_PARAMETER.SIZE_2_REGION_FACTOR]) * numUncertainty + numImprovedRegions2 * aiParameters[personality, (int)AI_PARAMETER.REDUCE_OPEN_EDGES];
                        break;
                    case (int)ScoringType.ThinkingSportCompetition:
                        break;
                    case (int)ScoringType.EconomicSportCompetition: //Farm, Lighthouse, Broch
                        break;
                    case (int)ScoringType.ModernOlympicWhiKoCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicSailorsCouncil: //ships
                        break;
                    case (int)ScoringType.ModernOlympicFarmerCouncil:
                        //Shepherd
                        int numSheep = tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Sheep) + 
                            tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Cattle);
                        if (numSheep > 0)
                        {
                            //Also since there may be farms available, also add only a discount of the assumed partial object
                            //This does lead to the AI being able to put down a farm then a sheep on thje next tile next to it and still get
                            //the points for adjacency - not to worry - this is by design
                            if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0 ||
                                ActionController.AnyFarmsNearby(game, player, location))
                                modifier += numUncertainty * numSheep;
                            else
                                modifier += numCumulative * numSheep * aiParameters[personality, (int)AI_PARAMETER.ANIMAL_WITHOUT_FARM];
                        }
                        // A farm on this tile tops up each of the eight surrounding tiles whose
                        // animals had no farm nearby, adding the remaining 1 - ANIMAL_WITHOUT_FARM
                        // share.
                        if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0)
                        {
                            foreach (int offset in OFFSET8)
                            {
                                int tileId = player.Tiles[location + offset];
                                if (tileId != 255)
                                {
                                    LandscapeTile tile = game.LandscapeTiles[tileId];
                                    numSheep = tile.GetAllLandscapeObjects(LandscapeObjectType.Sheep) +
                                        tile.GetAllLandscapeObjects(LandscapeObjectType.Cattle);
                                    if (numSheep > 0 && 
                                        !ActionController.AnyFarmsNearby(game, player, location + offset))
                                        modifier += numSheep * numUncertainty * (1 - aiParameters[personality, (int)AI_PARAMETER.ANIMAL_WITHOUT_FARM]);
                                }
                            }
                        }
                        break;
                    case (int)ScoringType.ModernOlympicPrimeElephants: //Whisky no modifiers
                        break;
                    case (int)ScoringType.ModernOlympicGermanCouncil: //cows
                        int numCows = tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Cattle);
                        // Cattle count only on a tile with roads, doubled, at full weight when the
                        // roads will reach a castle and scaled by UNCONNECTED_FACTOR otherwise.
                        if (numCows > 0 && TileController.HasAnyRoads(tileToBePlaced))
                        {
                            if (TileController.WillConnectToCastle(game, player, location, tileToBePlaced))
                                modifier += 2 * numUncertainty * numCows;
                            else
                                modifier += 2 * aiParameters[personality, (int)AI_PARAMETER.UNCONNECTED_FACTOR] * numCumulative * numCows;
                        }
                        break;
                    case (int)ScoringType.ModernOlympicAlbertaCouncil: //lighthouses and ships
                        // A tile with both a ship and a lighthouse earns 3 times numUncertainty
                        // unless a water edge already joins a region holding either object. A tile
                        // with only one of them earns that amount once for a water edge whose
                        // region has the other object and not this one.
                        if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Ship) > 0 &&
                            tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Lighthouse) > 0)
                        {
                            bool alreadyHaveChance = false;
                            for (int i2 = 0; i2 < 4; i2++)
                            {
                                if (TileController.GetLandscapeType(tileToBePlaced, (Position)i2) == LandscapeType.Water)
                                {
                                    byte tileNeighbour = player.Tiles[location + OFFSET4[i2]];
                                    if (tileNeighbour != 255)
                                    {
                                        Region regionNeighbour = player.Regions[TileController.GetRegionId(game.LandscapeTiles[tileNeighbour],
                                            TileController.GetOppositePosition((Position)i2))];
                                        if (regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Lighthouse]> 0 || regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Ship] > 0)
                                        {
                                            alreadyHaveChance = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!alreadyHaveChance)
                                modifier += 3 * numUncertainty;
                        }
                        else if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Ship) > 0)
                        {
                            for (int i2 = 0; i2 < 4; i2++)
                            {
                                if (TileController.GetLandscapeType(tileToBePlaced, (Position)i2) == LandscapeType.Water)
                                {
                                    byte tileNeighbour = player.Tiles[location + OFFSET4[i2]];
                                    if (tileNeighbour != 255)
                                    {
                                        Region regionNeighbour = player.Regions[TileController.GetRegionId(game.LandscapeTiles[tileNeighbour],
                                            TileController.GetOppositePosition((Position)i2))];
                                        if (regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Lighthouse] > 0 && regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Ship] == 0)
                                        {
                                            modifier += 3 * numUncertainty;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (tileToBePlaced.GetAllLandscapeObjects(LandscapeObjectType.Lighthouse) > 0)
                        {
                            for (int i2 = 0; i2 < 4; i2++)
                            {
                                if (TileController.GetLandscapeType(tileToBePlaced, (Position)i2) == LandscapeType.Water)
                                {
                                    byte tileNeighbour = player.Tiles[location + OFFSET4[i2]];
                                    if (tileNeighbour != 255)
                                    {
                                        Region regionNeighbour = player.Regions[TileController.GetRegionId(game.LandscapeTiles[tileNeighbour],
                                            TileController.GetOppositePosition((Position)i2))];
                                        if (regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Ship] > 0 && regionNeighbour.LandscapeObjects[(int)LandscapeObjectType.Lighthouse] == 0)
                                        {
                                            modifier += 3 * numUncertainty;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case (int)ScoringType.ModernOlympicIndianaCouncil: //rangers and castles
                        if (TileController.HasAnyRoads(tileToBePlaced))
                        {
                            if (TileController.WillConnectToCastle(game, player, location, tileToBePlaced))
                                modifier += numUncertainty;
                            else
                                modifier += numCumulative * aiParameters[personality, (int)AI_PARAMETER.UNCONNECTED_FACTOR];
                        }
                        break;
                    case (int)ScoringType.ModernOlympicKievCouncil: //vertical lines
                        // columnLength counts the tile plus the occupied cells above and below it,
                        // which VisitUpTile and VisitDownTile extend through the ref argument.
                        // They receive a copy of TileList and a list seeded with pieceId. A column
                        // of 2 earns NEW_COLUMN_OF_2 times numCumulative, exactly 3 earns 3 minus
                        // that weight, and any other length earns nothing.
                        int columnLength = 1; // 'cause we'll add the center
                        List<int> justCenter = new List<int>();
                        List<int> playerTiles = new List<int>(player.TileList);
                        justCenter.Add(pieceId);
                        if (topOccupied)
                        {
                            columnLength++;
                            ActionController.VisitUpTile(player.Tiles[top], ref columnLength, playerTiles, justCenter, player, game);
                        }
                        if (bottomOccupied)
                        {
                            columnLength++;
                            ActionController.VisitDownTile(player.Tiles[bottom], ref columnLength, playerTiles, justCenter, player, game);
                        }
                        if (columnLength == 2)
                            modifier += numCumulative * aiParameters[personality, (int)AI_PARAMETER.NEW_COLUMN_OF_2];
                        else if (columnLength == 3)
                            modifier += numUncertainty * (3 - aiParameters[personality, (int)AI_PARAMETER.NEW_COLUMN_OF_2]);
                        break;
                    case (int)ScoringType.RogueTraders: //1 point per water region we can complete
                        if (TileController.HasLandscapeType(game.LandscapeTiles[pieceId], LandscapeType.Water))
                        {
                            // For each round this card still scores, the gain in the largest
                            // predicted water region, counted twice, is added, with the rounds
                            // until that scoring used as the turns left.
                            foreach (int roundsToGo in countdown[i])
                            {
                                //in this case we need to say the first is the largest region before, else it will grossly overestimate the value of the second piece - and we will lose the scroll points
                                double bestBefore = LargestPredictedRegionOfType(game, player, LandscapeType.Water,
                                    roundsToGo, personality);
                                //Invasions of the same region obviously are counted by considering the largest
                                double bestAfter = LargestPredictedRegionOfTypeIfPlaced(game,
                                    player, LandscapeType.Water,
                                    roundsToGo, pieceId, location, personality);
                                modifier += 2 * (bestAfter - bestBefore);
                            }
                        }
                        break;
                    case (int)ScoringType.GreenPioneers: //rangers on Farms
                        int numImprovedRegions3 = 0;
                        // Works like the crossword case but only for mountain regions, at double
                        // weight.
                        int numRegions3 = NumRegionsThisTileCompletes(game, player, pieceId, x, y, ref numImprovedRegions3, LandscapeType.Mountain, 0);
                                modifier += 2 * (numRegions3 * numUncertainty + numImprovedRegions3 * aiParameters[personality, (int)AI_PARAMETER.REDUCE_OPEN_EDGES]);
                        break;
                    default:
                        throw new Exception("Unknown score tile");

                }
            }
            double[] increasedScore = new double[(int)LandscapeObjectType.COUNT];
            // Each resource's scroll gain is scaled by the player's current count plus an expected
            // future count. With 2 sheep, seeking factor 0.5, average 0.34 and 3 rounds left, the
            // factor is 2 + 2*0.5*0.34*3 = 3.02.
            if (helpedIncreaseScrollValue(game, player, pieceId, x, y, ref increasedScore, personality))
            {
                int roundsLeft = game.Rounds.Count - game.CurrentRoundIndex - 1;
                for (int i = 0; i < increasedScore.Length; i++)
                {
                    double distanceFactor =  player.LandscapeObjects[i] + 2*aiParameters[personality, (int)AI_PARAMETER.ACTIVELY_SEEKING_OBJECT_FACTOR] * averageObjectsPerTile[i] * roundsLeft;
                    modifier += increasedScore[i] * (distanceFactor);
               
                }
            }
            
            
            
            //estimate the slop
            double deadEndWeight = aiParameters[personality, (int)AI_PARAMETER.DEAD_END_INT] + aiParameters[personality, (int)AI_PARAMETER.DEAD_END_SLOPE] * game.CurrentRoundIndex;
            // The dead-end weight shifts linearly with the current round index through
            // DEAD_END_INT and DEAD_END_SLOPE.
            modifier += deadEndWeight * numDeadEndsCreated(game, player, pieceId, x, y);
            // Restoring the orientation matters because GetAllConstructionPhaseChoices and the
            // other scoring calls read the same shared LandscapeTile object.
            tileToBePlaced.Orientation = originalOrientation;
            return modifier;
        }

        //Real score evaluation
        private static double evaluatePlayer(Game game, Player player)
        {
            // Only the ChildsCompetition card adds value here: for each round it still scores, 2
            // times the squares on the map plus 1.3 times the rounds until that scoring. Every
            // other known card adds 0, and an unknown id throws.
            double valueFactor = 1.3;
            double value = 0;
            List<int>[] countdown = new List<int>[4];
            for (int i = 0; i < 4; i++)
                countdown[i] = new List<int>();
            for (int i = game.CurrentRoundIndex; i < game.Rounds.Count; i++)
            {
                foreach (int scoringCardIndex in game.Rounds[i])
                    countdown[scoringCardIndex].Add(i - game.CurrentRoundIndex);
            }
            for (int i = 0; i < 4; i++)
            {
                if (countdown[i].Count == 0)
                    continue;

                switch (game.RoundScorings[i].Id)
                {
                    case (int)ScoringType.ChildsCompetition: //ships and broch towns
                        int numSquares = ActionController.NumSquaresOnMap(player, null);
                        foreach (int round in countdown[i])
                            value += 2 * numSquares + valueFactor * round;
                        break;
                    case (int)ScoringType.CrosswordCompetition:
                        break;
                    case (int)ScoringType.ShepherdsCompetition:
                        break;
                    case (int)ScoringType.MemoryCompetition:
                        break;
                    case (int)ScoringType.ThinkingSportCompetition:
                        break;
                    case (int)ScoringType.EconomicSportCompetition:
                        break;
                    case (int)ScoringType.ModernOlympicWhiKoCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicSailorsCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicFarmerCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicPrimeElephants:
                        break;
                    case (int)ScoringType.ModernOlympicGermanCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicAlbertaCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicIndianaCouncil:
                        break;
                    case (int)ScoringType.ModernOlympicKievCouncil:
                        break;
                    case (int)ScoringType.RogueTraders:
                        break;
                    case (int)ScoringType.GreenPioneers:
                        break;
                    default:
                        throw new Exception("Unknown score tile");

                }
            }
            return value;
        }
    

        //helper stuff now
        public static bool sameIntList(List<int> x, List<int> y)
        {
            // Lists are equal only with the same length and the same values in the same order.
            if (x.Count != y.Count)
                return false;
            for (int i = 0; i < x.Count; i ++)
            {
                if (x[i] != y[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses a linear search with ordered element-wise comparison, so {1, 2} does not match {2,
        /// 1}.
        /// </summary>
        public static bool listContainsIntList(List<List<int>> choices, List<int> x)
        {
            foreach (List<int> y in choices)
            {
                if (sameIntList(y, x))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Two orders match when orientation, tile id and both coordinates are equal.
        /// </summary>
        public static bool listContainsConstructionOrder(List<ConstructionOrder> choices, ConstructionOrder x)
        {
            foreach (ConstructionOrder y in choices)
            {
                if (x.Orientation != y.Orientation)
                    continue;
                if (x.TileId != y.TileId)
                    continue;
                if (x.XPos == y.XPos && x.YPos == y.YPos)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes every player's regions to the console, one line per region.
        /// </summary>
        public static void printRegions(Game game)
        {
            foreach (Player player in game.Players.Values)
                printRegions(player);
        }

        public static void printRegions(Player player)
        {
            foreach (Region region in player.Regions.Values)
            {
                // The format puts the player name, argument {2}, first, then the region id and its
                // open edge count, followed by its tile ids.
                Console.Write("{2} Region {0} has {1} open edges: ", region.Id, region.OpenEdges, player.Name);
                foreach (int tileId in region.TileIds)
                    Console.Write("{0}, ", tileId);
                Console.WriteLine("");
            }
        }

        /// <summary>
        /// Reads comma-separated numbers with invariant culture into one flat list, ignoring line
        /// breaks, then fills aiParameters row by row in AI_PARAMETER order. Eight object columns
        /// and six cumulative whisky columns are derived rather than read, so each personality
        /// consumes 30 values and 20 personalities need 600. Too few values make the list indexer
        /// throw, and extra ones are ignored.
        /// </summary>
        public static void loadParameters(String path, bool loadFromEmbedded)
        {
            List<double> parameters = new List<double>();
            
            if (loadFromEmbedded)
            {
                System.Reflection.Assembly assem = typeof(IXSBaseAI).Assembly;
                string[] lines = garvoVo.BaseLogic.Helpers.EmbeddedRessourceReader.ReadAllLinesFromEmbeddedRessource(path, assem);
                foreach (string line in lines)
                {
                    string[] pieces = line.Split(',');
                    foreach (string piece in pieces)
                        parameters.Add(Double.Parse(piece, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            else
            {
                string[] lines = System.IO.File.ReadAllLines(path);
                foreach (string line in lines)
                {
                    string[] pieces = line.Split(',');
                    foreach (string piece in pieces)
                        parameters.Add(float.Parse(piece, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            int count = 0;
            for (int i = 0; i < NUM_PERSONALITIES; i ++)
            {
                for (int j = 0; j < ((int)AI_PARAMETER.NUM_AI_PARAMETERS); j++)
                {
                    // The six cumulative columns are computed rather than read. The column for k
                    // rounds is the sum over r = 1..k of POINTS_PER_GOLD_INT +
                    // POINTS_PER_GOLD_SLOPE*r. With 1 and 0.5 this gives 0, 1.5, 3.5, 6, 9 and
                    // 12.5. The two gold columns come first in the enum, so they are already
                    // loaded. Afterwards j sits on the next column, which is read below.
                    if (j == (int)AI_PARAMETER.CUMULATIVE_VALUE_OF_WHISKY_0_ROUNDS_TO_GO)
                    {
                        double value = 0;
                        for (int roundsToGo = 0; roundsToGo < 6; roundsToGo++)
                        {
                            aiParameters[i, j] = value;
                            value += aiParameters[i, (int)AI_PARAMETER.POINTS_PER_GOLD_INT] + aiParameters[i, (int)AI_PARAMETER.POINTS_PER_GOLD_SLOPE] * (roundsToGo + 1);
                            j++;
                        }
                    }
                    aiParameters[i, j] = parameters[count++];
                    // One value read for the sheep column sets the cow and broch columns to the
                    // same value, doubles it for the next four, and sets the eighth to 0.
                    // Advancing j by 7, followed by the loop increment, lands on the first
                    // cumulative whisky column.
                    if (j == (int)AI_PARAMETER.BASE_VALUE_OBJECTS_PER_ROUND_SHEEP)
                    {
                        aiParameters[i, j + 1] = aiParameters[i, j + 2] = aiParameters[i, j];
                        aiParameters[i, j + 3] = aiParameters[i, j + 4] = aiParameters[i, j + 5] = aiParameters[i, j + 6] = 2*aiParameters[i, j];
                        aiParameters[i, j + 7] = 0;
                        j += 7;
                        //BASE_VALUE_OBJECTS_PER_ROUND_SHEEP, BASE_VALUE_OBJECTS_PER_ROUND_COWS,
                        //BASE_VALUE_OBJECTS_PER_ROUND_BROCHS, BASE_VALUE_OBJECTS_PER_ROUND_SHIPS,
                        //BASE_VALUE_OBJECTS_PER_ROUND_FARMS, BASE_VALUE_OBJECTS_PER_ROUND_WHISKY,
                        //BASE_VALUE_OBJECTS_PER_ROUND_LIGHTHOUSES, BASE_VALUE_OBJECTS_PER_ROUND_LANDSCAPE_OBJECTS
                    }
                }
            }
        }

        /// <summary>
        /// Each value is a column index into aiParameters, so the order matters. The eight object
        /// columns and the six cumulative whisky columns must stay contiguous, the two
        /// points-per-gold columns must precede the cumulative ones, and NUM_AI_PARAMETERS must
        /// stay last because it serves as the column count.
        /// </summary>
        public enum AI_PARAMETER
        {
            POINTS_PER_GOLD_INT, POINTS_PER_GOLD_SLOPE,
            BASE_TILE_VALUE, NEW_L_SHAPE, NEW_LONE_TILE, REDUCE_OPEN_EDGES, PROGRESSIVE_BROCHS, CONTRIBUTE_SET_OF_3,
            LOGISTIC_SLOPE_WHISKY_SHIPS, LOGISTIC_SLOPE_GOLD, LOGISTIC_INT,
            ANIMAL_WITHOUT_FARM, UNCONNECTED_FACTOR, INCREASED_SIZE_FROM_INCOMPLETE,
            BASE_VALUE_OBJECTS_PER_ROUND_SHEEP, BASE_VALUE_OBJECTS_PER_ROUND_COWS,
            BASE_VALUE_OBJECTS_PER_ROUND_BROCHS, BASE_VALUE_OBJECTS_PER_ROUND_SHIPS,
            BASE_VALUE_OBJECTS_PER_ROUND_FARMS, BASE_VALUE_OBJECTS_PER_ROUND_WHISKY,
            BASE_VALUE_OBJECTS_PER_ROUND_LIGHTHOUSES, BASE_VALUE_OBJECTS_PER_ROUND_LANDSCAPE_OBJECTS,
            CUMULATIVE_VALUE_OF_WHISKY_0_ROUNDS_TO_GO, CUMULATIVE_VALUE_OF_WHISKY_1_ROUNDS_TO_GO,
            CUMULATIVE_VALUE_OF_WHISKY_2_ROUNDS_TO_GO, CUMULATIVE_VALUE_OF_WHISKY_3_ROUNDS_TO_GO,
            CUMULATIVE_VALUE_OF_WHISKY_4_ROUNDS_TO_GO, CUMULATIVE_VALUE_OF_WHISKY_5_ROUNDS_TO_GO,
            ACTIVELY_SEEKING_OBJECT_FACTOR, NEW_COLUMN_OF_2,
            DEAD_END_INT, DEAD_END_SLOPE, SIZE_2_REGION_FACTOR,
            PRICE_FACTOR_ME, PRICE_FACTOR_OPP, TOTAL_VAL_THRESH_INT, TOTAL_VAL_THRESH_SLOPE,
            EXPENSIVE_FACTOR, POSITION_FACTOR, ONE_OPEN_EDGE, BASE_PER_ROUND,
            GOLD_THRESHOLD,GOLD_EXPONENT, NUM_AI_PARAMETERS
        };

    }
}
