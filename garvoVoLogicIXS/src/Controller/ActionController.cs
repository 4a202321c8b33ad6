/*
 * Runs a turn-based tile game as a queue of actions. Each Execute method changes the Game, pushes
 * itself onto game.UndoActions (index 0 is the top) and calls DoFollowupAction, which takes the
 * next entry from RoundDescription.EnqueuedActions and dispatches it through
 * CheckAndExecuteAction. Phases chain by queueing their successor, some directly and some through
 * a ContinueAction: income, set price, price resolve, purchasing, purchasing resolve,
 * construction, construction resolve, scoring, and then the next round or end scoring. Actions
 * that wait for player input return without continuing, so the queue stays in place until another
 * call starts it again. Undo runs the other way: DoFollowupUndo pops entries and UndoAction
 * reverses each one from the Old values it saved, until it reaches an UndoMarkerAction, whose
 * handler continues no further.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Logic.IXS.Controller {

    public static partial class ActionController {

        private static void UndoChangePlayerFocusAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ChangePlayerFocusAction changePlayerFocusAction = (ChangePlayerFocusAction) action;
            // Only the local activeplayer changes. Passing it to DoFollowupUndo means the entries
            // beneath, which were recorded while the old player had focus, restore that player's
            // score and not the newer player's.
            activeplayer = game.Players[changePlayerFocusAction.OldPlayerId];
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Reverses the whole construction resolve. Tiles placed this round go back to unplaced
        /// state, with five region slots of -1 and negative starting regions on each side. Tiles
        /// that had regions before are restored from snapshots. Every per-player collection is
        /// rebuilt from the copies saved at resolve time, and discarded tiles leave the pool again.
        /// </summary>
        private static void UndoConstructionPhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ConstructionPhaseResolveAction constructionPhaseResolveAction = (ConstructionPhaseResolveAction) action;
            // Winds the region id counter back to its value from before
            // TileController.DoAllPlacementOrders ran.
            game.NextRegionId = constructionPhaseResolveAction.OldNextRegionId;
            // TilesToReset holds every tile named in any player's placement orders at resolve
            // time. These tiles are cleared first, because the loop that follows replaces whole
            // tile objects and must win for tiles that already had regions before the resolve.
            foreach (int tileId in constructionPhaseResolveAction.TilesToReset) {
                LandscapeTile tile = game.LandscapeTiles[tileId];
                tile.RegionIds = new int[] {
                    -1,
                    -1,
                    -1,
                    -1,
                    -1
                };
                TileController.DoStartingRegions(tile, Position.Top, -2);
                TileController.DoStartingRegions(tile, Position.Left, -3);
                TileController.DoStartingRegions(tile, Position.Bottom, -4);
                TileController.DoStartingRegions(tile, Position.Right, -5);
                tile.ConnectedToCastle = false;
                // Neighbor links are cleared element by element, so the tile keeps the same array
                // object and every slot reads -1.
                for (int i = 0; i < tile.NeighborIds.Length; i++ ) tile.NeighborIds[i] = -1;
            }
            // Each snapshot is a tile that had a region before the resolve. A new LandscapeTile
            // built from it replaces the live entry, so the stored snapshot object itself does not
            // become part of the game.
            foreach (LandscapeTile tile in constructionPhaseResolveAction.OldTilesToRevert) {
                game.LandscapeTiles[tile.Id] = new LandscapeTile(tile);
            }
            // Each per-player field gets a new collection built from the saved copy, so later
            // changes to the player do not write into the snapshot this action holds.
            foreach (Guid playerId in game.PlayerOrder) {
                Player player = game.Players[playerId];
                player.TilesToPlace = new List<int>(constructionPhaseResolveAction.OldTilesToPlace[playerId]);
                player.Regions = new Dictionary<int, Region>(constructionPhaseResolveAction.OldRegions[playerId]);
                player.RoundScoringActions = new List<IXSActionBase>(constructionPhaseResolveAction.OldScoringActions[playerId]);
                player.TileList = new List<int>(constructionPhaseResolveAction.OldTileLists[playerId]);
                // OldTiles is stored as a list of bytes. ToArray gives the player a new grid array
                // holding one tile id, or byte.MaxValue for an empty cell, per cell.
                player.Tiles = constructionPhaseResolveAction.OldTiles[playerId].ToArray();
                player.WhiskyIncome = constructionPhaseResolveAction.OldWhiskyIncome[playerId];
                player.WhiskyTiles = new List<int>(constructionPhaseResolveAction.OldWhiskyTiles[playerId]);
                player.TilePlacementOrders = new List<KeyValuePair<int, byte>>(constructionPhaseResolveAction.OldPlacementOrders[playerId]);
                // The restored orders are scanned after they are assigned. Any order with a
                // negative Key has its tile id, the Value, taken out of UnplacedTiles.
                foreach (var order in player.TilePlacementOrders) if (order.Key < 0) game.UnplacedTiles.Remove(order.Value);
                // LandscapeObjects is overwritten element by element up to
                // LandscapeObjectType.COUNT, so the player keeps the same array object.
                for (int i = 0; i < (int) LandscapeObjectType.COUNT; i++ ) player.LandscapeObjects[i] = constructionPhaseResolveAction.OldLandscapeObjects[playerId][i];
            }
            // Returns the phase to ConstructionPhase; the resolve had moved it on to ScoringPhase.
            game.GamePhase = GamePhase.ConstructionPhase;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoConstructionPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ConstructionPhaseAction constructionPhaseAction = (ConstructionPhaseAction) action;
            // Writes back the awaiting list that was saved when the phase began. This handler pops
            // no further undo entry, so the UndoMarkerAction stored beneath it stays on the stack.
            game.AwaitingInputFromPlayers = new List<Guid>(constructionPhaseAction.OldAwaigingInputFromPlayers);
        }

        private static void UndoContinueAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ContinueAction continueAction = (ContinueAction) action;
            // A continue within purchasing prompted the next buyer, who is no longer awaited.
            if (continueAction.OldGamePhase == GamePhase.PurchasingPhase && game.GamePhase == GamePhase.PurchasingPhase) game.AwaitingInputFromPlayers.Remove(game.GetNextPlayerInOrder(activeplayer.Id));
            // Only a continue out of scoring moves into IncomePhase, and that step rotated
            // PlayerOrder; GetPriorPlayerOrder turns it back. This test reads the current phase,
            // so it must run before GamePhase is overwritten on the next line.
            if (game.GamePhase == GamePhase.IncomePhase) game.PlayerOrder = game.GetPriorPlayerOrder(game.PlayerOrder[0]);
            game.GamePhase = continueAction.OldGamePhase;
            // Leaving ScoringPhase increments CurrentRoundIndex whether the game went on to income
            // or to end scoring. Restoring ScoringPhase therefore steps it back by one.
            if (game.GamePhase == GamePhase.ScoringPhase) game.CurrentRoundIndex--;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Advances the action queue by one step. Follow-ups of the finished action are appended
        /// after whatever is already queued, then the front entry is removed and run. That run
        /// usually ends in another call here, so the queue drains by recursion until it is empty,
        /// an action waits for input, or StopContinuing is set.
        /// </summary>
        public static void DoFollowupAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            // StopContinuing halts the chain before follow-ups are added, so this action's
            // follow-ups are not queued at all.
            if (game.StopContinuing) return;
            if (action.FollowUpActions != null && action.FollowUpActions.Count > 0) {
                foreach (IXSActionBase nextAction in action.FollowUpActions) {
                    game.RoundDescription.EnqueuedActions.Add(nextAction);
                }
            }

            // A null activeplayer leaves the queue untouched. The front entry is taken with First
            // and RemoveAt(0), so entries run in the order they were added.
            if (activeplayer != null && game.RoundDescription.EnqueuedActions.Count > 0) {
                IXSActionBase toBeExecutedAction = game.RoundDescription.EnqueuedActions.First();
                game.RoundDescription.EnqueuedActions.RemoveAt(0);
                CheckAndExecuteAction(toBeExecutedAction, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Pops the top of the undo stack (index 0, where every Execute method inserts) and
        /// reverses it. Each undo handler calls back here, so undo goes on entry by entry until the
        /// stack is empty or a handler returns without calling it, as the UndoMarkerAction handler
        /// does.
        /// </summary>
        private static void DoFollowupUndo(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            if (game.UndoActions.Count == 0) return;
            IXSActionBase action = game.UndoActions[0];
            game.UndoActions.RemoveAt(0);
            UndoAction(action, game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForAnimalsNextToFarmsAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForAnimalsNextToFarmsAction earnScoreForAnimalsNextToFarmsAction = (EarnScoreForAnimalsNextToFarmsAction) action;
            // Puts back the score saved before the bonus was added. The same pattern restores
            // every scoring action below.
            activeplayer.Score = earnScoreForAnimalsNextToFarmsAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Reports whether the cell at centerTilePosition, or any of its eight surrounding cells,
        /// holds a tile with a farm. Cells are indexed Y * 37 + X in activePlayer.Tiles, so an
        /// offset of 1 reaches left and right, 37 reaches up and down, and 36 and 38 reach the
        /// diagonals. byte.MaxValue marks an empty cell, and the method returns true on the first
        /// farm it finds.
        /// </summary>
        public static bool AnyFarmsNearby(Game game, Player activePlayer, int centerTilePosition) {
            // The center cell itself counts, so a tile with both animals and a farm scores on its
            // own.
            int matchingTile = activePlayer.Tiles[centerTilePosition];
            if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                return true;
            }
            // Each neighbor index is range-checked against the grid array first, so cells on the
            // top and bottom rows skip the neighbors that would fall outside it. Example: center
            // 40 (X 3, Y 1) checks 2, 3, 4, 39, 41, 76, 77 and 78.
            int adjacentPosition = centerTilePosition - 38;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition - 37;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition - 36;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition - 1;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition + 1;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition + 36;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition + 37;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }

            adjacentPosition = centerTilePosition + 38;
            if (adjacentPosition >= 0 && adjacentPosition < activePlayer.Tiles.Length) {
                matchingTile = activePlayer.Tiles[adjacentPosition];
                if (matchingTile != byte.MaxValue && game.LandscapeTiles[matchingTile].GetAllLandscapeObjects(LandscapeObjectType.Farm) > 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the animals-next-to-farms score for the active player and reports the scoring tiles
        /// only when there is a bonus. It records the action with its old score for undo even when
        /// nothing was added.
        /// </summary>
        public static void ExecuteEarnScoreForAnimalsNextToFarmsAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForAnimalsNextToFarmsAction earnScoreForAnimalsNextToFarmsAction = (EarnScoreForAnimalsNextToFarmsAction) action;

            List<int> indexesList = new List<int>();
            // OldScore is taken before any change, so UndoEarnScoreForAnimalsNextToFarmsAction can
            // restore it exactly.
            earnScoreForAnimalsNextToFarmsAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForAnimalsNextToFarms(activeplayer, game, indexesList);
            if (scoreToAdd > 0) {
                activeplayer.Score += scoreToAdd;
                messageManager.DisplayFarmAnimalScoring(activeplayer.Id, scoreToAdd, indexesList);
            }
            game.UndoActions.Insert(0, earnScoreForAnimalsNextToFarmsAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Counts cattle plus sheep on each of the player's tiles that has a farm on itself or on a
        /// neighboring cell, at one point per animal. When fieldindexes is not null, it collects
        /// the ids of the scoring tiles. Example: a tile with 2 cattle and 1 sheep beside a farm
        /// adds 3.
        /// </summary>
        public static int GetScoreForAnimalsNextToFarms(Player activeplayer, Game game, List<int> fieldindexes) {
            int scoreToAdd = 0;
            foreach (int tileId in activeplayer.TileList) {
                int animalAmount = game.LandscapeTiles[tileId].GetAllLandscapeObjects(LandscapeObjectType.Cattle) + game.LandscapeTiles[tileId].GetAllLandscapeObjects(LandscapeObjectType.Sheep);
                if (animalAmount == 0) continue;
                // The tile's grid index is rebuilt from its coordinate as Y * 37 + X, which is the
                // layout AnyFarmsNearby expects.
                if (AnyFarmsNearby(game, activeplayer, (game.LandscapeTiles[tileId].Coordinate.Y * 37) + game.LandscapeTiles[tileId].Coordinate.X)) {
                    scoreToAdd += animalAmount;
                    if (fieldindexes != null) fieldindexes.Add(tileId);
                }
            }
            return scoreToAdd;
        }

        private static void UndoEarnScoreForBrochFarmLighthouseSetAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForBrochFarmLighthouseSetAction earnScoreForBrochFarmLighthouseSetAction = (EarnScoreForBrochFarmLighthouseSetAction) action;
            activeplayer.Score = earnScoreForBrochFarmLighthouseSetAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Applies the broch, farm and lighthouse set bonus to the active player. The bonus is
        /// shown only when it is positive, but the action is always recorded for undo.
        /// </summary>
        private static void ExecuteEarnScoreForBrochFarmLighthouseSetAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForBrochFarmLighthouseSetAction earnScoreForBrochFarmLighthouseSetAction = (EarnScoreForBrochFarmLighthouseSetAction) action;
            earnScoreForBrochFarmLighthouseSetAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForBrochFarmLighthouseSet(activeplayer);
            if (scoreToAdd > 0) {
                activeplayer.Score += scoreToAdd;
                messageManager.DisplayBroochFarmLighthouseSetScore(activeplayer.Id, scoreToAdd);
            }
            game.UndoActions.Insert(0, earnScoreForBrochFarmLighthouseSetAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Each complete set of a broch, a farm and a lighthouse scores 5 points. The smallest of
        /// the three counts limits the number of sets. Example: counts 3, 2 and 4 give 2 × 5 = 10.
        /// </summary>
        public static int GetScoreForBrochFarmLighthouseSet(Player player) {
            return Math.Min(Math.Min(player.LandscapeObjects[(int) LandscapeObjectType.Broch], player.LandscapeObjects[(int) LandscapeObjectType.Farm]), player.LandscapeObjects[(int) LandscapeObjectType.Lighthouse]) * 5;
        }

        private static void UndoGoldToScoreEndgameAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            GoldToScoreEndgameAction goldToScoreEndgameAction = (GoldToScoreEndgameAction) action;
            activeplayer.Score = goldToScoreEndgameAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScorePerSquaresOnMapAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerSquaresOnMapAction earnScorePerSquaresOnMapAction = (EarnScorePerSquaresOnMapAction) action;
            activeplayer.Score = earnScorePerSquaresOnMapAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScorePerRessourcesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerRessourcesAction earnScorePerRessourcesAction = (EarnScorePerRessourcesAction) action;
            activeplayer.Score = earnScorePerRessourcesAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScorePerBrochsOnMountainsAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerBrochsOnMountainsAction earnScorePerBrochsOnMountainsAction = (EarnScorePerBrochsOnMountainsAction) action;
            activeplayer.Score = earnScorePerBrochsOnMountainsAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForVerticalLinesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForVerticalLinesAction earnScoreForVerticalLinesAction = (EarnScoreForVerticalLinesAction) action;
            activeplayer.Score = earnScoreForVerticalLinesAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForShipLighthouseWaterAreaAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForShipLighthouseWaterAreaAction earnScoreForShipLighthouseWaterAreaAction = (EarnScoreForShipLighthouseWaterAreaAction) action;
            activeplayer.Score = earnScoreForShipLighthouseWaterAreaAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForMostRessourcesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForMostRessourcesAction earnScoreForMostRessourcesAction = (EarnScoreForMostRessourcesAction) action;
            activeplayer.Score = earnScoreForMostRessourcesAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForMostIncomeAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForMostIncomeAction earnScoreForMostIncomeAction = (EarnScoreForMostIncomeAction) action;
            activeplayer.Score = earnScoreForMostIncomeAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForLargestWaterAreaTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForLargestWaterAreaTileAction earnScoreForLargestWaterAreaTileAction = (EarnScoreForLargestWaterAreaTileAction) action;
            activeplayer.Score = earnScoreForLargestWaterAreaTileAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForCompletedRegionAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCompletedRegionAction earnScoreForCompletedRegionAction = (EarnScoreForCompletedRegionAction) action;
            activeplayer.Score = earnScoreForCompletedRegionAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForCattleOnCastleRoadAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCattleOnCastleRoadAction earnScoreForCattleOnCastleRoadAction = (EarnScoreForCattleOnCastleRoadAction) action;
            activeplayer.Score = earnScoreForCattleOnCastleRoadAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEarnScoreForCastleRoadTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCastleRoadTileAction earnScoreForCastleRoadTileAction = (EarnScoreForCastleRoadTileAction) action;
            activeplayer.Score = earnScoreForCastleRoadTileAction.OldScore;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Adds one point per castle-connected tile. The score is added and the action recorded
        /// even when the result is 0; the display calls happen inside GetScoreForCastleRoadTile.
        /// </summary>
        private static void ExecuteEarnScoreForCastleRoadTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCastleRoadTileAction earnScoreForCastleRoadTileAction = (EarnScoreForCastleRoadTileAction) action;
            earnScoreForCastleRoadTileAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForCastleRoadTile(game, activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForCastleRoadTileAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Scores 1 for each tile in the player's TileList whose ConnectedToCastle flag is set,
        /// except tile ids 74 to 78, which the range test skips. With a null messageManager the
        /// score is computed silently, as in the other Get methods that test it.
        /// </summary>
        public static int GetScoreForCastleRoadTile(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;
            foreach (int tileId in activeplayer.TileList) {
                if (!game.LandscapeTiles[tileId].ConnectedToCastle || (tileId > 73 && tileId < 79)) continue;
                scoreToAdd++;
                if (messageManager != null) messageManager.DisplayCastleRoadScore(activeplayer.Id, tileId, 1);
            }
            return scoreToAdd;
        }

        private static void ExecuteEarnScoreForCattleOnCastleRoadAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCattleOnCastleRoadAction earnScoreForCattleOnCastleRoadAction = (EarnScoreForCattleOnCastleRoadAction) action;
            earnScoreForCattleOnCastleRoadAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForCattleOnCastleRoad(game, activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForCattleOnCastleRoadAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Gives 2 points per cattle on each castle-connected tile and skips tiles without cattle.
        /// Example: a connected tile with 3 cattle adds 6 and reports 6 for that tile.
        /// </summary>
        public static int GetScoreForCattleOnCastleRoad(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;
            foreach (int tileId in activeplayer.TileList) {
                if (!game.LandscapeTiles[tileId].ConnectedToCastle || game.LandscapeTiles[tileId].GetAllLandscapeObjects(LandscapeObjectType.Cattle) == 0) continue;
                int value = game.LandscapeTiles[tileId].GetAllLandscapeObjects(LandscapeObjectType.Cattle) * 2;
                scoreToAdd += value;
                if (messageManager != null) messageManager.DisplayCattleOnCastleRoadScore(activeplayer.Id, tileId, value);
            }
            return scoreToAdd;
        }

        /// <summary>
        /// Returns the player's closed regions (OpenEdges of 0), optionally limited to one
        /// landscape type and to a minimum number of tiles. LandscapeType.None turns off the type
        /// filter, and a regionminsize of 1 or less turns off the size filter. The result is a new
        /// list, so removals from it leave activeplayer.Regions unchanged.
        /// </summary>
        public static List<Region> GetCompletedRegions(Player activeplayer, int regionminsize, LandscapeType regiontype) {
            // first get all completed regions
            List<Region> regions = new List<Region>(activeplayer.Regions.Values);
            // Removal runs from the end so that RemoveAt never shifts an entry that has not been
            // checked yet. The two filters below work the same way.
            for (int i = regions.Count - 1; i >= 0; i--) {
                if (regions[i].OpenEdges > 0) regions.RemoveAt(i);
            }
            // filter for landscapetype if required

            if (regiontype != LandscapeType.None) {
                for (int i = regions.Count - 1; i >= 0; i--) {
                    if (regions[i].LandscapeType != regiontype) regions.RemoveAt(i);
                }

            }
             // filter for regionminsize
            if (regionminsize > 1) {
                for (int i = regions.Count - 1; i >= 0; i--) {
                    if (regions[i].TileIds.Count < regionminsize) regions.RemoveAt(i);
                }
            }
            return regions;
        }

        public static int GetScoreForCompleteRegion(Player player, int regionminsize, LandscapeType regiontype, int scoreperregion) {
            // Example: 3 qualifying regions at 4 points each give 12.
            return GetCompletedRegions(player, regionminsize, regiontype).Count * scoreperregion;
        }

        /// <summary>
        /// When no region qualifies, the score does not change and the action is not put on the
        /// undo stack. Otherwise each region is shown, and the action is recorded with its old
        /// score.
        /// </summary>
        private static void ExecuteEarnScoreForCompletedRegionAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForCompletedRegionAction earnScoreForCompletedRegionAction = (EarnScoreForCompletedRegionAction) action;
            earnScoreForCompletedRegionAction.OldScore = activeplayer.Score;
            int minSize = earnScoreForCompletedRegionAction.MinSize;
            LandscapeType landscapeType = earnScoreForCompletedRegionAction.LandscapeType;
            int score = earnScoreForCompletedRegionAction.Score;

            List<Region> completeRegions = GetCompletedRegions(activeplayer, minSize, landscapeType);
            if (completeRegions.Count == 0) {
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
            else {
                foreach (Region region in completeRegions) {
                    messageManager.DisplayRegionScore(activeplayer.Id, region.Id, score);
                }
                activeplayer.Score += completeRegions.Count * score;
                game.UndoActions.Insert(0, earnScoreForCompletedRegionAction);
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Adds the bonus for the largest closed water region and always records the action for
        /// undo.
        /// </summary>
        private static void ExecuteEarnScoreForLargestWaterAreaTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForLargestWaterAreaTileAction earnScoreForLargestWaterAreaTileAction = (EarnScoreForLargestWaterAreaTileAction) action;
            earnScoreForLargestWaterAreaTileAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForLargestWaterAreaTile(activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForLargestWaterAreaTileAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finds the closed water region with the most tiles and scores 2 points per tile. Because
        /// the test is strictly greater, a tie keeps the region met first while enumerating
        /// Regions. Example: closed water regions of 5 and 3 tiles give 10. With no closed water
        /// region, maxRegion stays -1 and the result is 0.
        /// </summary>
        public static int GetScoreForLargestWaterAreaTile(Player activeplayer, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;

            int maxRegion = -1;
            int maxTiles = 0;
            foreach (Region region in activeplayer.Regions.Values) {
                if (region.LandscapeType != LandscapeType.Water || region.OpenEdges != 0) continue;
                if (region.TileIds.Count > maxTiles) {
                    maxRegion = region.Id;
                    maxTiles = region.TileIds.Count;
                }
            }

            if (maxRegion != -1) {
                scoreToAdd += maxTiles * 2;
                if (messageManager != null) messageManager.DisplayLargestSeaScore(activeplayer.Id, maxRegion, maxTiles * 2);
            }
            return scoreToAdd;
        }

        /// <summary>
        /// Adds the most-gold placement bonus to the active player and records the action with its
        /// old score.
        /// </summary>
        private static void ExecuteEarnScoreForMostIncomeAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForMostIncomeAction earnScoreForMostIncomeAction = (EarnScoreForMostIncomeAction) action;
            earnScoreForMostIncomeAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForMostIncome(game, activeplayer, messageManager);
            
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForMostIncomeAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Ranks all players by Gold, highest first. The active player gets 5 points for holding
        /// the top amount or 2 points for the second amount. The method reads players[0] and
        /// players[1], so it needs at least two players. A player with 0 gold gets nothing.
        /// </summary>
        public static int GetScoreForMostIncome(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;
            List<Player> players = game.Players.Values.OrderByDescending(player => player.Gold).ToList();

            // two choices maximum: first best and second best income
            int goldFirst = players[0].Gold;
            int goldSecond = players[1].Gold;
            // Second place is paid only when the top two amounts differ. Example: golds 7, 7 and 4
            // pay each 7 five points and the 4 nothing; golds 9, 6 and 6 pay the 9 five points and
            // each 6 two points.
            bool secondExist = players[0].Gold != players[1].Gold;

            // The loop acts only on the active player's entry; it walks the ranked list just to
            // find it.
            for (int i = 0; i < game.Players.Count; i++) {
                if (players[i].Id != activeplayer.Id || players[i].Gold == 0) continue;
                if (players[i].Gold == goldFirst) {
                    if (messageManager != null) messageManager.DisplayEarnScoreForMostRessources(activeplayer.Id, 1, 5);
                    scoreToAdd += 5;
                } else if (secondExist && players[i].Gold == goldSecond) {
                    if (messageManager != null) messageManager.DisplayEarnScoreForMostRessources(activeplayer.Id, 2, 2);
                    scoreToAdd += 2;
                }
            }
            return scoreToAdd;
        }

        private static void ExecuteEarnScoreForMostRessourcesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForMostRessourcesAction earnScoreForMostRessourcesAction = (EarnScoreForMostRessourcesAction) action;
            earnScoreForMostRessourcesAction.OldScore = activeplayer.Score;
            // A player with none of the resource gets no bonus, so the action is skipped without
            // an undo entry.
            if (activeplayer.LandscapeObjects[(int) earnScoreForMostRessourcesAction.RessourceType] == 0) {
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
            else {
                int scoreToAdd = GetScoreForMostRessources(activeplayer, earnScoreForMostRessourcesAction.RessourceType, game, messageManager);
                activeplayer.Score += scoreToAdd;
                game.UndoActions.Insert(0, earnScoreForMostRessourcesAction);
                DoFollowupAction(action, game, activeplayer, messageManager);
            }
        }

        /// <summary>
        /// Uses the same ranking as GetScoreForMostIncome, but on the count of one landscape object
        /// type: 5 points for the top count, 2 for the second distinct count, and nothing for a
        /// count of 0. It also reads players[1], so it needs at least two players.
        /// </summary>
        public static int GetScoreForMostRessources(Player activeplayer, LandscapeObjectType resourceType, Game game, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;
            List<Player> players = game.Players.Values.OrderByDescending(player => player.LandscapeObjects[(int) resourceType]).ToList();

            int amountFirstPlayer = players[0].LandscapeObjects[(int) resourceType];
            int amountSecondPlayer = players[1].LandscapeObjects[(int) resourceType];
            // Example: counts 4, 2 and 2 give the player with 4 five points and each player with 2
            // two points; counts 3, 3 and 1 give each 3 five points and the 1 nothing.
            bool secondExist = players[0].LandscapeObjects[(int) resourceType] != players[1].LandscapeObjects[(int) resourceType];

            for (int i = 0; i < game.Players.Count; i++) {
                if (players[i].Id != activeplayer.Id || players[i].LandscapeObjects[(int) resourceType] == 0) continue;
                if (players[i].LandscapeObjects[(int) resourceType] == amountFirstPlayer) {
                    
                    if (messageManager != null) messageManager.DisplayEarnScoreForMostRessources(activeplayer.Id, 1, 5);
                    scoreToAdd += 5;
                } else if (secondExist && players[i].LandscapeObjects[(int) resourceType] == amountSecondPlayer) {
                    if (messageManager != null) messageManager.DisplayEarnScoreForMostRessources(activeplayer.Id, 2, 2);
                    scoreToAdd += 2;
                }
            }
            return scoreToAdd;
        }

        /// <summary>
        /// Adds the bonus for water regions holding a ship and a lighthouse, and records the action
        /// for undo. The follow-up call passes the cast action, which is the same object as action.
        /// </summary>
        private static void ExecuteEarnScoreForShipLighthouseWaterAreaAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForShipLighthouseWaterAreaAction earnScoreForShipLighthouseWaterAreaAction = (EarnScoreForShipLighthouseWaterAreaAction) action;
            earnScoreForShipLighthouseWaterAreaAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForShipLighthouseWaterArea(activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForShipLighthouseWaterAreaAction);
            DoFollowupAction(earnScoreForShipLighthouseWaterAreaAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Each water region that holds at least one ship and one lighthouse scores 3 points.
        /// </summary>
        public static int GetScoreForShipLighthouseWaterArea(Player activeplayer, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;
            foreach (Region region in activeplayer.Regions.Values) {
                // Open water regions count too, since OpenEdges is not tested. Only the water type
                // and the two object counts decide.
                if (region.LandscapeType != LandscapeType.Water || region.LandscapeObjects[(int) LandscapeObjectType.Ship] == 0 || region.LandscapeObjects[(int) LandscapeObjectType.Lighthouse] == 0) continue;
                scoreToAdd += 3;
                if (messageManager != null) messageManager.DisplayEarnScoreForShipLighthouseRegion(activeplayer.Id, region.Id, 3);
            }
            return scoreToAdd;
        }

        /// <summary>
        /// Adds the vertical line bonus using the default valueForTwo of 0, so only runs of three
        /// or more tiles score.
        /// </summary>
        private static void ExecuteEarnScoreForVerticalLinesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScoreForVerticalLinesAction earnScoreForVerticalLinesAction = (EarnScoreForVerticalLinesAction) action;
            earnScoreForVerticalLinesAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScoreForVerticalLines(game, activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScoreForVerticalLinesAction);
            DoFollowupAction(earnScoreForVerticalLinesAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finds vertical runs of adjacent tiles in the player's grid. Each tile starts a walk up
        /// and down its column. A run of three or more scores 3 and closes that column, so a column
        /// scores at most once. A run of exactly two adds valueForTwo, which may be fractional, and
        /// the total is rounded half up. Example: one 3-run and one 2-run with valueForTwo 0.5 give
        /// 3.5, returned as 4.
        /// </summary>
        public static int GetScoreForVerticalLines(Game game, Player activeplayer, IIXSMessageManager messageManager, double valueForTwo=0) {
            double scoreToAdd = 0;

            List<int> tilesToVisit = new List<int>(activeplayer.TileList);
            List<int> columnsEvaluated = new List<int>();
            // tilesToVisit is used as a stack, and the walks remove every tile they reach from it,
            // so no tile of a run starts a second walk.
            while (tilesToVisit.Count > 0) {
                int index = tilesToVisit[tilesToVisit.Count - 1];
                tilesToVisit.RemoveAt(tilesToVisit.Count - 1);
                // Tiles in a column that has already scored are skipped without a walk.
                if (columnsEvaluated.Contains(game.LandscapeTiles[index].Coordinate.X)) continue;

                int tileAmount = 1;
                List<int> tilesConnected = new List<int>();
                tilesConnected.Add(index);
                VisitUpTile(index, ref tileAmount, tilesToVisit, tilesConnected, activeplayer, game);
                VisitDownTile(index, ref tileAmount, tilesToVisit, tilesConnected, activeplayer, game);
                if (tileAmount > 2) {
                    // Only a scoring run closes its column. A 2-run leaves it open, so another run
                    // elsewhere in that column can still score.
                    columnsEvaluated.Add(game.LandscapeTiles[index].Coordinate.X);
                    scoreToAdd += 3;
                    if (messageManager != null) messageManager.DisplayScoreForVerticalLine(activeplayer.Id, tilesConnected, 3);
                }
                else if (tileAmount == 2) scoreToAdd += valueForTwo;
            }
            // Adding 0.5 before the cast to int rounds half up, since the totals built here are
            // never negative.
            return (int) (scoreToAdd + 0.5);
        }

        /// <summary>
        /// Walks up the column from tileid one cell at a time, using the Y * 37 + X grid index.
        /// Each newly met tile is counted into tileamount, added to tilesconnected and taken off
        /// tilestovisit. The walk stops at the top edge of the grid or at an empty cell
        /// (byte.MaxValue).
        /// </summary>
        public static void VisitUpTile(int tileid, ref int tileamount, List<int> tilestovisit, List<int> tilesconnected, Player player, Game game) {
            LandscapeTile curTile = game.LandscapeTiles[tileid];
            int nexttileid = (curTile.Coordinate.Y - 1) * 37 + curTile.Coordinate.X;
            // A negative index means the row above lies outside the grid.
            if (nexttileid < 0 || player.Tiles[nexttileid] == byte.MaxValue) return;
            if (!tilesconnected.Contains(player.Tiles[nexttileid])) {
                tileamount++;
                tilestovisit.Remove(player.Tiles[nexttileid]);
                tilesconnected.Add(player.Tiles[nexttileid]);
            }
            // Recurses from the tile found in that cell, so the walk relies on that tile's
            // Coordinate matching the cell it occupies.
            VisitUpTile(player.Tiles[nexttileid], ref tileamount, tilestovisit, tilesconnected, player, game);
        }

        /// <summary>
        /// Works like VisitUpTile but goes down. The walk stops once the index passes the end of
        /// the grid array or meets an empty cell.
        /// </summary>
        public static void VisitDownTile(int tileid, ref int tileamount, List<int> tilestovisit, List<int> tilesconnected, Player player, Game game) {
            LandscapeTile curTile = game.LandscapeTiles[tileid];
            int nexttileid = (curTile.Coordinate.Y + 1) * 37 + curTile.Coordinate.X;
            if (nexttileid >= player.Tiles.Length || player.Tiles[nexttileid] == byte.MaxValue) return;
            if (!tilesconnected.Contains(player.Tiles[nexttileid])) {
                tileamount++;
                tilestovisit.Remove(player.Tiles[nexttileid]);
                tilesconnected.Add(player.Tiles[nexttileid]);
            }
            VisitDownTile(player.Tiles[nexttileid], ref tileamount, tilestovisit, tilesconnected, player, game);
        }

        /// <summary>
        /// Adds the brochs-on-mountains score and records the action for undo.
        /// </summary>
        private static void ExecuteEarnScorePerBrochsOnMountainsAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerBrochsOnMountainsAction earnScorePerBrochsOnMountainsAction = (EarnScorePerBrochsOnMountainsAction) action;
            earnScorePerBrochsOnMountainsAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScorePerBrochsOnMountains(activeplayer, messageManager);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScorePerBrochsOnMountainsAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// A mountain region with brochs scores by how many it has: 1 broch gives 1 point, 2 give 3,
        /// and 3 or more give 6.
        /// </summary>
        public static int GetScorePerBrochsOnMountains(Player player, IIXSMessageManager messageManager) {
            int scoreToAdd = 0;

            foreach (Region region in player.Regions.Values) {
                if (region.LandscapeType != LandscapeType.Mountain || region.LandscapeObjects[(int) LandscapeObjectType.Broch] == 0) continue;
                int score = 1;
                // Example: mountain regions with 1, 2 and 4 brochs give 1 + 3 + 6 = 10.
                if (region.LandscapeObjects[(int) LandscapeObjectType.Broch] == 2) score = 3;
                if (region.LandscapeObjects[(int) LandscapeObjectType.Broch] > 2) score = 6;

                if (messageManager != null) messageManager.DisplayBrochsOnMountainsScore(player.Id, region.Id, score);
                scoreToAdd += score;
            }
            return scoreToAdd;
        }

        /// <summary>
        /// Applies a resource-count bonus whose parameters come from the action: the resource type,
        /// how many objects are needed per award, the points per award, and whether a completed
        /// region around FieldId doubles the points.
        /// </summary>
        private static void ExecuteEarnScorePerRessourcesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerRessourcesAction earnScorePerRessourcesAction = (EarnScorePerRessourcesAction) action;
            earnScorePerRessourcesAction.OldScore = activeplayer.Score;
            LandscapeObjectType ressourcetype = earnScorePerRessourcesAction.RessourceType;
            int requamount = earnScorePerRessourcesAction.RequiredRessourceAmount;
            int scoregain = earnScorePerRessourcesAction.GainedScore;
            
            // Read before scoring, for the display. The display is sent even when the added score
            // is 0.
            int amountPossessed = activeplayer.LandscapeObjects[(int) ressourcetype];
            int scoreToAdd = GetScorePerRessources(ressourcetype, requamount, scoregain, earnScorePerRessourcesAction.Region, activeplayer, game, earnScorePerRessourcesAction.FieldId, messageManager);
            
            activeplayer.Score += scoreToAdd;

            messageManager.DisplayEarnScorePerRessources(activeplayer.Id, ressourcetype, amountPossessed, scoreToAdd, earnScorePerRessourcesAction.Region);
            game.UndoActions.Insert(0, earnScorePerRessourcesAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Awards scoregain for every full group of requamount objects, using integer division, so
        /// leftovers give nothing; a requamount of 0 throws DivideByZeroException. When region is
        /// set, the region at the center of tile fieldid is looked up and, if complete, doubles
        /// scoregain. Example: 7 objects, requamount 3 and scoregain 2 give 7 / 3 = 2 groups and 4
        /// points, or 8 points with a complete region.
        /// </summary>
        public static int GetScorePerRessources(LandscapeObjectType ressourcetype, int requamount, int scoregain, bool region, Player player, Game game, int fieldid, IIXSMessageManager messageManager) {
            if (region) {
                // The region id comes from the tile's center slot. That id must exist in
                // player.Regions, or the dictionary lookup throws KeyNotFoundException.
                if (player.Regions[game.LandscapeTiles[fieldid].RegionIds[(int) Position.Center]].IsComplete()) {
                    scoregain *= 2;
                    if (messageManager != null) messageManager.DisplayScrollScoring(player.Id, game.LandscapeTiles[fieldid].RegionIds[(int) Position.Center], fieldid, true);
                } else {
                    if (messageManager != null) messageManager.DisplayScrollScoring(player.Id, game.LandscapeTiles[fieldid].RegionIds[(int) Position.Center], fieldid, false);
                }
            }
            
            int amountPossessed = player.LandscapeObjects[(int) ressourcetype];
            return amountPossessed / requamount * scoregain;
        }

        /// <summary>
        /// Counts 2x2 blocks of occupied cells. Each occupied cell whose right, lower and
        /// lower-right neighbors are also occupied is the top-left corner of one square.
        /// Overlapping squares all count, so a full block 3 cells wide and 2 tall gives 2. Each
        /// square is shown with a fixed 2 points, whatever multiplicator the caller later applies.
        /// </summary>
        public static int NumSquaresOnMap(Player activeplayer, IIXSMessageManager messageManager) {
            int numsquares = 0;
            for (int i = 0; i < activeplayer.Tiles.Length; i++) {
                if (activeplayer.Tiles[i] == byte.MaxValue) continue;
                int topRight = i + 1;
                int bottomLeft = i + 37;
                int bottomRight = i + 38;
                // Each neighbor must lie inside the grid array and hold a tile; if one does not,
                // this cell is not counted as a corner.
                if (topRight >= activeplayer.Tiles.Length || activeplayer.Tiles[topRight] == byte.MaxValue) continue;
                if (bottomLeft >= activeplayer.Tiles.Length || activeplayer.Tiles[bottomLeft] == byte.MaxValue) continue;
                if (bottomRight >= activeplayer.Tiles.Length || activeplayer.Tiles[bottomRight] == byte.MaxValue) continue;
                if (messageManager != null) messageManager.DisplayTileSquareScore(activeplayer.Id, i, topRight, bottomLeft, bottomRight, 2);
                numsquares++;
            }
            return numsquares;
        }
        public static int GetScorePerSquaresOnMap(Player activeplayer, IIXSMessageManager messageManager, int multiplicator) {
            // Example: 3 squares with a multiplicator of 2 give 6.
            return NumSquaresOnMap(activeplayer, messageManager) * multiplicator;
        }

        /// <summary>
        /// Scores 2 points per square and records the action for undo.
        /// </summary>
        private static void ExecuteEarnScorePerSquaresOnMapAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EarnScorePerSquaresOnMapAction earnScorePerSquaresOnMapAction = (EarnScorePerSquaresOnMapAction) action;
            earnScorePerSquaresOnMapAction.OldScore = activeplayer.Score;
            int scoreToAdd = GetScorePerSquaresOnMap(activeplayer, messageManager, 2);
            activeplayer.Score += scoreToAdd;
            game.UndoActions.Insert(0, earnScorePerSquaresOnMapAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

    
        #region Constructionphase
        /// <summary>
        /// Opens the construction phase. Every player with tiles left to place goes on the awaiting
        /// list with a due time, and prompts are sent. The action is pushed above an
        /// UndoMarkerAction.
        /// </summary>
        private static void ExecuteConstructionPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ConstructionPhaseAction constructionPhaseAction = (ConstructionPhaseAction) action;
            // Saves AwaitingInputFromPlayers, which the undo writes back.
            constructionPhaseAction.OldAwaigingInputFromPlayers = new List<Guid>(game.AwaitingInputFromPlayers);
            // The list is rebuilt from PlayerOrder below, so players without TilesToPlace are not
            // awaited.
            game.AwaitingInputFromPlayers.Clear();

            // The marker is inserted first, so it lies beneath the action on the undo stack.
            game.UndoActions.Insert(0, new UndoMarkerAction());
            game.UndoActions.Insert(0, constructionPhaseAction);

            foreach (Guid playerkey in game.PlayerOrder) {
                Player player = game.Players[playerkey];
                if (player.TilesToPlace.Count > 0) {
                    game.AwaitingInputFromPlayers.Add(playerkey);
                    TurnTimeHelper.SetPlayerDueTime(game, playerkey);
                }
            }
            // In PlayByMail games prompts go out one player at a time. With AsyncAIConstruction
            // set, the first awaiting AI player is prompted at once. GetNextAwaitingId then picks
            // the next player, with !AsyncAIConstruction passed as its flag.
            if (game.MetaGameInfos.GameType == GameType.PlayByMail) {
                if (game.AsyncAIConstruction) {
                    foreach (Guid playerkey in game.AwaitingInputFromPlayers) {
                        if (game.Players[playerkey].IsAI) {
                            messageManager.InteractionPlayerTurn(playerkey);
                            messageManager.InteractionConstructionPhase(playerkey, new List<int>(game.Players[playerkey].TilesToPlace), false);
                            break;
                        }
                    }
                }

                Guid nextPlayerId = game.GetNextAwaitingId(!game.AsyncAIConstruction);
                // Guid.Empty means no player was returned, so no further prompt is sent.
                if (nextPlayerId != Guid.Empty) {
                    messageManager.InteractionPlayerTurn(nextPlayerId);
                    messageManager.InteractionConstructionPhase(nextPlayerId, new List<int>(game.Players[nextPlayerId].TilesToPlace), false);
                }
            }
            else {
                // Otherwise every awaiting player is prompted, from the end of the list back, and
                // nothing is sent at all on a Game marked Copy.
                for (int i = game.AwaitingInputFromPlayers.Count - 1; i >=0 && !game.Copy; i--) {
                    Guid playerId = game.AwaitingInputFromPlayers[i];
                    messageManager.InteractionPlayerTurn(playerId);
                    messageManager.InteractionConstructionPhase(playerId, new List<int>(game.Players[playerId].TilesToPlace), false);
                }
            }
        }

        /// <summary>
        /// Resolves the construction phase. Before TileController.DoAllPlacementOrders applies each
        /// player's orders, it saves the region counter, copies of every tile that already has a
        /// region, and copies of each player's tile, region, scoring, whisky, placement and object
        /// data; UndoConstructionPhaseResolveAction reads these back. It then moves to ScoringPhase
        /// and queues a ScoringPhaseAction.
        /// </summary>
        public static void ExecuteConstructionPhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ConstructionPhaseResolveAction constructionPhaseResolveAction = (ConstructionPhaseResolveAction) action;
            constructionPhaseResolveAction.OldNextRegionId = game.NextRegionId;
            // New containers are made on every run, replacing any snapshot this action object held
            // from an earlier run.
            constructionPhaseResolveAction.OldTilesToPlace = new Dictionary<Guid, List<int>>();
            constructionPhaseResolveAction.OldRegions = new Dictionary<Guid, Dictionary<int, Region>>();
            constructionPhaseResolveAction.OldScoringActions = new Dictionary<Guid, List<IXSActionBase>>();
            constructionPhaseResolveAction.OldTileLists = new Dictionary<Guid, List<int>>();
            constructionPhaseResolveAction.OldTiles = new Dictionary<Guid, List<byte>>();
            constructionPhaseResolveAction.OldWhiskyIncome = new Dictionary<Guid, int>();
            constructionPhaseResolveAction.OldWhiskyTiles = new Dictionary<Guid, List<int>>();
            constructionPhaseResolveAction.TilesToReset = new List<int>();
            constructionPhaseResolveAction.OldPlacementOrders = new Dictionary<Guid, List<KeyValuePair<int, byte>>>();
            constructionPhaseResolveAction.OldLandscapeObjects = new Dictionary<Guid, int[]>();
            constructionPhaseResolveAction.OldTilesToRevert = new List<LandscapeTile>();

            foreach (var tile in game.LandscapeTiles) {
                // A tile whose first region slot is above -1 already belongs to a region. Its copy
                // is what the undo restores.
                if (tile.RegionIds[0] > -1) constructionPhaseResolveAction.OldTilesToRevert.Add(new LandscapeTile(tile));
            }

            foreach (Guid playerkey in game.PlayerOrder) {
                Player player = game.Players[playerkey];
                // Counts this round's placements in the player's stats before they are applied.
                player.Stats.TilesPlaced += player.TilePlacementOrders.Count;
                constructionPhaseResolveAction.OldTilesToPlace[playerkey] = new List<int>(player.TilesToPlace);
                constructionPhaseResolveAction.OldRegions[playerkey] = CopyRegionDictionary(player.Regions);
                constructionPhaseResolveAction.OldScoringActions[playerkey] = new List<IXSActionBase>(player.RoundScoringActions);
                constructionPhaseResolveAction.OldTileLists[playerkey] = new List<int>(player.TileList);
                constructionPhaseResolveAction.OldTiles[playerkey] = new List<byte>(player.Tiles);
                constructionPhaseResolveAction.OldWhiskyIncome[playerkey] = player.WhiskyIncome;
                constructionPhaseResolveAction.OldWhiskyTiles[playerkey] = new List<int>(player.WhiskyTiles);
                constructionPhaseResolveAction.OldPlacementOrders[playerkey] = new List<KeyValuePair<int, byte>>();
                // A new array filled value by value, so the snapshot is not the player's live
                // array.
                constructionPhaseResolveAction.OldLandscapeObjects[playerkey] = new int[(int) LandscapeObjectType.COUNT];
                for (int i = 0; i < (int) LandscapeObjectType.COUNT; i++ ) constructionPhaseResolveAction.OldLandscapeObjects[playerkey][i] = player.LandscapeObjects[i];
                // Each placed tile id goes into TilesToReset so the undo can return it to its
                // unplaced state, and the orders themselves are kept per player.
                foreach (var placementOrder in player.TilePlacementOrders) {
                    constructionPhaseResolveAction.TilesToReset.Add(placementOrder.Value);
                    constructionPhaseResolveAction.OldPlacementOrders[playerkey].Add(placementOrder);
                }
                // Runs only after this player's snapshot is complete, because it changes the data
                // that was just saved.
                TileController.DoAllPlacementOrders(player, game, messageManager);
            }
            game.GamePhase = GamePhase.ScoringPhase;

            // Added before DoFollowupAction appends this action's follow-ups, so scoring runs
            // ahead of them.
            game.RoundDescription.EnqueuedActions.Add(new ScoringPhaseAction());
            game.UndoActions.Insert(0, constructionPhaseResolveAction);
            DoFollowupAction(constructionPhaseResolveAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Builds a new dictionary with the same keys and comparer and fills it with a new Region
        /// constructed from each original. Adding or removing entries in either dictionary
        /// therefore leaves the other unchanged.
        /// </summary>
        public static Dictionary<int, Region> CopyRegionDictionary(Dictionary<int, Region> original) {
            Dictionary<int, Region> dictionary = new Dictionary<int, Region>(original.Count, original.Comparer);
            foreach (KeyValuePair<int, Region> pair in original) {
                dictionary.Add(pair.Key, new Region(pair.Value));
            }
            return dictionary;
        }

        /// <summary>
        /// Moves focus to action.PlayerId. The previous player's id is saved for undo, the display
        /// is told, and the local activeplayer is replaced so that every action run by the
        /// follow-up chain acts on the new player.
        /// </summary>
        private static void ExecuteChangePlayerFocusAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ChangePlayerFocusAction changePlayerFocusAction = (ChangePlayerFocusAction) action;
            changePlayerFocusAction.OldPlayerId = activeplayer.Id;
            messageManager.DisplayFocusPlayer(changePlayerFocusAction.PlayerId, game.CurrentRoundIndex, game.GamePhase);

            // Only the parameter is reassigned. The switch reaches later actions because
            // DoFollowupAction passes activeplayer on to each queued action.
            activeplayer = game.Players[changePlayerFocusAction.PlayerId];
            game.UndoActions.Insert(0, changePlayerFocusAction);

            DoFollowupAction(changePlayerFocusAction, game, activeplayer, messageManager);
        }
        #endregion
        
        #region Scoring
        private static void UndoEndScoringPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EndScoringPhaseAction endScoringPhaseAction = (EndScoringPhaseAction) action;
            // Only the ended flag is cleared; the actions queued by the end-scoring step are
            // undone through their own entries.
            game.MetaGameInfos.GameEnded = false;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoEvaluateScoringCardAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EvaluateScoringCardAction evaluateScoringCardAction = (EvaluateScoringCardAction) action;
            // There is nothing to restore here. The copied card action that this evaluation queued
            // was pushed above it, so the score has already been restored when this entry is
            // reached.
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Converts gold to score at 1 point per 5 gold, rounding down, so 23 gold gives 4. Gold
        /// itself is left unchanged, and the action is recorded for undo even when nothing was
        /// added.
        /// </summary>
        private static void ExecuteGoldToScoreEndgameAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            GoldToScoreEndgameAction goldToScoreEndgameAction = (GoldToScoreEndgameAction) action;
            goldToScoreEndgameAction.OldScore = activeplayer.Score;
            int scoreToAdd = activeplayer.Gold / 5;
            if (scoreToAdd > 0) {
                activeplayer.Score += scoreToAdd;
                messageManager.DisplayGoldToScoreEndgame(activeplayer.Id, scoreToAdd);
            }
            game.UndoActions.Insert(0, goldToScoreEndgameAction);
            DoFollowupAction(goldToScoreEndgameAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Writes score statistics into the last RoundStats entry. A ScoringCardIndex of 0 or more
        /// stores the card's score from GameComponentCreator.GetScore. An index of -1 stores how
        /// much score the player gained since OldScore was captured when this action was queued.
        /// Nothing is written on a Game marked Copy, and this action is not pushed onto the undo
        /// stack.
        /// </summary>
        private static void ExecuteAddScoreToStatsAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            if (!game.Copy) {
                AddScoreToStatsAction statsAction = (AddScoreToStatsAction) action;
                if (statsAction.ScoringCardIndex > -1) {
                    game.RoundStats[game.RoundStats.Count - 1].ScoreStats[statsAction.ScoringCardIndex].PlayerScores[activeplayer.Id] = GameComponentCreator.GetScore(game.RoundScorings[statsAction.ScoringCardIndex].Id, activeplayer, game);
                }
                else {
                    // Example: a score of 40 when this entry was queued and 52 now stores 12 as
                    // the scroll total.
                    game.RoundStats[game.RoundStats.Count - 1].TotalScrollScores[activeplayer.Id] = activeplayer.Score - statsAction.OldScore;
                }
            }
            DoFollowupAction(action, game, activeplayer, messageManager);
        }
        #endregion
        

        #region Incomephase
        private static void UndoMarkerAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            // Does nothing and, unlike the other handlers, does not call DoFollowupUndo, so a run
            // of undo steps ends here.
            UndoMarkerAction undoMarker = (UndoMarkerAction) action;
        }

        /// <summary>
        /// Restores each player's gold to its value before income was paid, and drops the round's
        /// stats entry that income added.
        /// </summary>
        private static void UndoIncomePhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            IncomePhaseAction incomePhaseAction = (IncomePhaseAction) action;
            // OldGolds holds every player's gold from before income, so one loop restores all
            // players, not only activeplayer.
            foreach (KeyValuePair<Guid, int> playerEntry in incomePhaseAction.OldGolds) {
                game.Players[playerEntry.Key].Gold = playerEntry.Value;
            }
            // Removes the entry that ExecuteIncomePhaseAction appended for this round.
            game.RoundStats.RemoveAt(game.RoundStats.Count - 1);
            game.GamePhase = GamePhase.IncomePhase;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Reverses one tile placement for the active player. The matching placement order is
        /// removed, the tile goes back to TilesToPlace, the player is awaited again, and the tile's
        /// orientation is reset to 0.
        /// </summary>
        private static void UndoPlaceTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PlaceTileAction placeTileAction = (PlaceTileAction) action;
            int orderfound = -1;
            // Takes the first order whose Value equals the tile id. The order list must contain
            // it, or the exception below is thrown.
            for (int i = 0; i < activeplayer.TilePlacementOrders.Count; i++) {
                if (activeplayer.TilePlacementOrders[i].Value == placeTileAction.TileId) {
                    orderfound = i;
                    break;
                }
            }
            if (orderfound == -1) throw new Exception("Couldn't find the placement order");
            activeplayer.TilePlacementOrders.RemoveAt(orderfound);
            activeplayer.TilesToPlace.Add(placeTileAction.TileId);

            // A player who had finished placing moves from the end-turn list back to the front of
            // the input list. A player who was still placing is added only if missing, so no id is
            // listed twice.
            if (game.AwaitingEndTurnFromPlayers.Contains(activeplayer.Id)) {
                game.AwaitingEndTurnFromPlayers.Remove(activeplayer.Id);
                game.AwaitingInputFromPlayers.Insert(0, activeplayer.Id);
            }
            else if (!game.AwaitingInputFromPlayers.Contains(activeplayer.Id)) game.AwaitingInputFromPlayers.Insert(0, activeplayer.Id);

            game.LandscapeTiles[placeTileAction.TileId].Orientation = 0;
            DoFollowupUndo(game, activeplayer, messageManager);
        }
        #endregion

        #region Pricephase
        private static void UndoPricePhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PricePhaseResolveAction pricePhaseResolveAction = (PricePhaseResolveAction) action;
            foreach (KeyValuePair<Guid, int> playerEntry in pricePhaseResolveAction.OldGolds) {
                game.Players[playerEntry.Key].Gold = playerEntry.Value;
            }
            // Each discarded tile that the resolve put back into the pool is taken out of it
            // again.
            foreach (int removed in pricePhaseResolveAction.RemovedTiles) {
                game.UnplacedTiles.Remove(removed);
            }
            game.AwaitingInputFromPlayers.Clear(); // will be filled again by next step
            DoFollowupUndo(game, activeplayer, messageManager);
        }
        #endregion

        #region Purchasingphase
        private static void UndoPurchasingPhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PurchasingPhaseResolveAction purchasingPhaseResolveAction = (PurchasingPhaseResolveAction) action;
            // Restores each player's offer, prices and tiles to place from the copies saved by
            // ExecutePurchasingPhaseResolveAction, each as a new list.
            foreach (var playerId in game.PlayerOrder) {
                Player player = game.Players[playerId];
                player.AvailableTiles = new List<int>(purchasingPhaseResolveAction.OldAvailableTiles[playerId]);
                player.TilePrices = new List<int>(purchasingPhaseResolveAction.OldTilePrices[playerId]);
                player.TilesToPlace = new List<int>(purchasingPhaseResolveAction.OldTilesToPlace[playerId]);
            }
            game.GamePhase = GamePhase.PurchasingPhase;

            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Reverses a purchase using the stored price: the buyer gets the price back, the seller
        /// loses twice that amount, and the price slot gets its value back. The player is then put
        /// back at the front of the awaiting-input list, with this purchase pending again.
        /// </summary>
        private static void UndoPurchasingPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PurchasingPhaseAction purchasingPhaseAction = (PurchasingPhaseAction) action;
            // A FromPlayer of Guid.Empty means the player passed, so there is no gold or tile to
            // return.
            if (purchasingPhaseAction.FromPlayer != Guid.Empty) {
                Player otherplayer = game.Players[purchasingPhaseAction.FromPlayer];
                // The tile is found by id in the seller's AvailableTiles, and the same index
                // locates its price slot.
                int availableTilesIndex = otherplayer.AvailableTiles.IndexOf(purchasingPhaseAction.TileIndex);
                int tileIndex = otherplayer.AvailableTiles[availableTilesIndex];
                activeplayer.TilesToPlace.Remove(tileIndex);
                // Reverses the transfer. Example: with an OldPrice of 4, the buyer had paid 4 and
                // the seller had received 8, so the buyer gets 4 back and the seller loses 8.
                activeplayer.Gold += purchasingPhaseAction.OldPrice;
                activeplayer.Stats.BoughtTiles--;
                otherplayer.TilePrices[availableTilesIndex] = purchasingPhaseAction.OldPrice;
                otherplayer.Gold -= purchasingPhaseAction.OldPrice * 2;
            }
            // The player is awaited again, and this PurchasingPhaseAction becomes the pending
            // ActionToComplete so a new choice can be made.
            game.AwaitingInputFromPlayers.Insert(0, activeplayer.Id);
            game.AwaitingEndTurnFromPlayers.Remove(activeplayer.Id);
            game.RoundDescription.ActionToComplete = purchasingPhaseAction;
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// Finishes the purchase waiting in ActionToComplete. With a seller, the buyer pays the
        /// price and gets the tile in TilesToPlace, and the seller gains twice the price. Both
        /// branches then move the buyer to the end-turn list, push an UndoMarkerAction and then the
        /// action, and ask for the end of the turn. The chain does not continue from here.
        /// </summary>
        private static void CompletePurchasingPhaseAction(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PurchasingPhaseAction purchasingPhaseAction = (PurchasingPhaseAction) game.RoundDescription.ActionToComplete;
            if (activeplayer.Id == purchasingPhaseAction.FromPlayer) throw new Exception("Can't buy from yourself");
            if (purchasingPhaseAction.FromPlayer != Guid.Empty) {
                Player otherplayer = game.Players[purchasingPhaseAction.FromPlayer];
                int availableTileIndex = otherplayer.AvailableTiles.IndexOf(purchasingPhaseAction.TileIndex);

                // Rejects a slot already at -1 (the discarded tile, or one already sold) and a
                // price above the buyer's gold. These checks run before any state changes.
                if (otherplayer.TilePrices[availableTileIndex] == -1) throw new Exception("Can't buy an unavailable piece");
                if (otherplayer.TilePrices[availableTileIndex] > activeplayer.Gold) throw new Exception("Can't afford piece");

                int price = otherplayer.TilePrices[availableTileIndex];
                int tileIndex = otherplayer.AvailableTiles[availableTileIndex];
                activeplayer.Stats.BoughtTiles++;
                activeplayer.TilesToPlace.Add(tileIndex);
                activeplayer.Gold -= price;
                // The -1 blocks a second sale. It also keeps ExecutePurchasingPhaseResolveAction
                // from giving the tile back to the seller.
                otherplayer.TilePrices[availableTileIndex] = -1;
                otherplayer.Gold += price * 2;
                // The slot now reads -1, so the price is kept here for UndoPurchasingPhaseAction.
                // Example: a price of 4 leaves the buyer 4 gold poorer and the seller 8 richer.
                purchasingPhaseAction.OldPrice = price;
                messageManager.DisplayTilePurchased(activeplayer.Id, otherplayer.Id, tileIndex, price);
                game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
                game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);
                TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);
                game.UndoActions.Insert(0, new UndoMarkerAction());

                game.UndoActions.Insert(0, purchasingPhaseAction);
                messageManager.InteractionEndTurn(activeplayer.Id);
            }
            else {
                // A pass: the display gets an empty seller and zeros, and no gold or tile moves.
                messageManager.DisplayTilePurchased(activeplayer.Id, Guid.Empty, 0, 0);
                game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
                game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);
                TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);
                game.UndoActions.Insert(0, new UndoMarkerAction());

                game.UndoActions.Insert(0, purchasingPhaseAction);
                messageManager.InteractionEndTurn(activeplayer.Id);
            }
        }
        #endregion

        #region Executeactions

        /// <summary>
        /// Puts a copy of the card's scoring action at the front of the queue, so each player's run
        /// keeps its own old score for undo. It runs before the AddScoreToStats entry that was
        /// queued right after this card.
        /// </summary>
        private static void ExecuteEvaluateScoringCardAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EvaluateScoringCardAction evaluateScoringCardAction = (EvaluateScoringCardAction) action;
            RoundScoring scoringCard = evaluateScoringCardAction.ScoringCard;
            messageManager.DisplayEvaluatingScoringCard(scoringCard.Index);

            game.RoundDescription.EnqueuedActions.Insert(0, Game.CopyAction(scoringCard.Action));

            game.UndoActions.Insert(0, evaluateScoringCardAction);
            DoFollowupAction(evaluateScoringCardAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Ends purchasing. It first saves each player's offer, prices and tiles to place for undo.
        /// Every tile still priced (not -1) then stays with its owner and joins their TilesToPlace,
        /// and both offer lists are cleared. Finally it moves to ConstructionPhase and queues a
        /// ConstructionPhaseAction.
        /// </summary>
        private static void ExecutePurchasingPhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PurchasingPhaseResolveAction purchasingPhaseResolveAction = (PurchasingPhaseResolveAction) action;
            purchasingPhaseResolveAction.OldAvailableTiles = new Dictionary<Guid, List<int>>();
            purchasingPhaseResolveAction.OldTilePrices = new Dictionary<Guid, List<int>>();
            purchasingPhaseResolveAction.OldTilesToPlace = new Dictionary<Guid, List<int>>();

            foreach (Guid playerkey in game.PlayerOrder) {
                Player player = game.Players[playerkey];
                purchasingPhaseResolveAction.OldAvailableTiles[playerkey] = new List<int>(player.AvailableTiles);
                purchasingPhaseResolveAction.OldTilePrices[playerkey] = new List<int>(player.TilePrices);
                purchasingPhaseResolveAction.OldTilesToPlace[playerkey] = new List<int>(player.TilesToPlace);

                messageManager.DisplayFocusPlayer(playerkey, game.CurrentRoundIndex, game.GamePhase);

                for (int i = 0; i < player.TilePrices.Count; i++) {
                    int price = player.TilePrices[i];
                    if (price == -1) continue; // piece has been bought by someone else
                    player.TilesToPlace.Add(player.AvailableTiles[i]);
                    messageManager.DisplayTileSaved(player.Id, player.AvailableTiles[i]);
                }
                player.AvailableTiles.Clear();
                player.TilePrices.Clear();
            }
            game.GamePhase = GamePhase.ConstructionPhase;

            game.RoundDescription.EnqueuedActions.Add(new ConstructionPhaseAction());
            game.UndoActions.Insert(0, purchasingPhaseResolveAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Starts one player's purchase turn: the action becomes ActionToComplete, and the player
        /// is awaited and prompted. It neither records undo nor continues the chain;
        /// CompletePurchasingPhaseAction does the recording once the choice arrives.
        /// </summary>
        private static void ExecutePurchasingPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PurchasingPhaseAction purchasingPhaseAction = (PurchasingPhaseAction) action;
            game.RoundDescription.ActionToComplete = purchasingPhaseAction;
            TurnTimeHelper.SetPlayerDueTime(game, activeplayer.Id);
            game.AwaitingInputFromPlayers.Add(activeplayer.Id);
            messageManager.InteractionPlayerTurn(activeplayer.Id);
            messageManager.InteractionPurchasingPhase(activeplayer.Id, false);
        }
        #endregion
        

        #region executeactions

        /// <summary>
        /// Places one tile through TileController.PlacePiece and records the placement above an
        /// UndoMarkerAction. It then prompts for the next tile or, once none is left, moves the
        /// player to the end-turn list. The chain does not continue from here.
        /// </summary>
        private static void ExecutePlaceTileAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PlaceTileAction placeTileAction = (PlaceTileAction) action;

            TileController.PlacePiece(game, activeplayer, placeTileAction.TileId, placeTileAction.XPos, placeTileAction.YPos, placeTileAction.Orientation, false);

            // The marker sits beneath the placement, so an undo reverses only this one tile.
            game.UndoActions.Insert(0, new UndoMarkerAction());
            game.UndoActions.Insert(0, placeTileAction);

            if (activeplayer.TilesToPlace.Count > 0) {
                // can place more tiles
                messageManager.InteractionPlayerTurn(activeplayer.Id);
                messageManager.InteractionConstructionPhase(activeplayer.Id, new List<int>(activeplayer.TilesToPlace), false);
            }
            else {
                game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
                game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);
                TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);
                messageManager.InteractionEndTurn(activeplayer.Id);
            }
        }

        /// <summary>
        /// Pays each player's income and opens the round's statistics entry, saving every player's
        /// gold in OldGolds first. It then moves to SetPricePhase and queues a SetPricePhaseAction.
        /// </summary>
        private static void ExecuteIncomePhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            IncomePhaseAction incomePhaseAction = (IncomePhaseAction) action;
            incomePhaseAction.OldGolds = new Dictionary<Guid, int>();
            // If this round already has a stats entry, the last entry is removed so the round
            // keeps a single entry (an undo of income removes the entry it added).
            if (game.RoundStats.Count > game.CurrentRoundIndex)
                game.RoundStats.RemoveAt(game.RoundStats.Count - 1);
            game.RoundStats.Add(new RoundStat { PlayerGolds = new Dictionary<Guid, int>(), PlayerScores = new Dictionary<Guid, float>(), TotalScrollScores = new Dictionary<Guid, float>(), ScoreStats = new Dictionary<int, ScoreStat>() });
            // The new entry gets one empty ScoreStat for each scoring card used in this round;
            // AddScoreToStatsAction fills them in later.
            foreach (int scoreCard in game.Rounds[game.CurrentRoundIndex]) {
                game.RoundStats[game.RoundStats.Count - 1].ScoreStats[scoreCard] = new ScoreStat { PlayerScores = new Dictionary<Guid, float>() };
            }
            
            for (int i = 0; i < game.PlayerOrder.Count; i++ ) {
                Player player = game.Players[game.PlayerOrder[i]];
                incomePhaseAction.OldGolds[player.Id] = player.Gold;

                // Income is the player's whisky income plus, from round index 2 on, a catch-up
                // amount: the round index minus 1 for each other player with a strictly higher
                // score. Example: at round index 3 with two players ahead, income is whisky income
                // plus 2 × 2 = 4. Players with an equal score do not count.
                int income = player.WhiskyIncome;
                if (game.CurrentRoundIndex >= 2) {
                    int playersWithMoreScore = 0;
                    foreach (var otherPlayerEntry in game.Players) {
                        if (otherPlayerEntry.Key == player.Id) continue;
                        if (otherPlayerEntry.Value.Score > player.Score) ++playersWithMoreScore;
                    }
                    income += playersWithMoreScore * (game.CurrentRoundIndex - 1);
                }
                player.Gold += income;
                messageManager.DisplayIncome(player.Id, income, player.Gold);
                player.Stats.GoldEarned += income;
            }

            game.GamePhase = GamePhase.SetPricePhase;
            game.RoundDescription.EnqueuedActions.Add(new SetPricePhaseAction());
            game.UndoActions.Insert(0, incomePhaseAction);
            DoFollowupAction(incomePhaseAction, game, activeplayer, messageManager);
        }
        #endregion

        #region Scoring

        /// <summary>
        /// Queues the end-of-game scoring for each player in order: a focus change, the player's
        /// RoundScoringActions, a stats entry that will record their total, and the gold
        /// conversion. A final ContinueAction comes last.
        /// </summary>
        private static void ExecuteEndScoringPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            EndScoringPhaseAction endScoringPhaseAction = (EndScoringPhaseAction) action;
            
            foreach (var player in game.PlayerOrder) {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerFocusAction() {PlayerId = player});
                foreach (IXSActionBase scoringActionLater in game.Players[player].RoundScoringActions) {
                    game.RoundDescription.EnqueuedActions.Add(scoringActionLater);
                }
                // OldScore is read now, at queue time, so the stats entry measures exactly what
                // the RoundScoringActions queued just before it add. The gold conversion is queued
                // after the stats entry and is not part of that total.
                game.RoundDescription.EnqueuedActions.Add(new AddScoreToStatsAction() { OldScore = game.Players[player].Score, ScoringCardIndex = -1 });
                game.RoundDescription.EnqueuedActions.Add(new GoldToScoreEndgameAction());
            }

            game.RoundDescription.EnqueuedActions.Add(new ContinueAction());
            game.UndoActions.Insert(0, endScoringPhaseAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        private static void UndoScoringPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ScoringPhaseAction scoringPhaseAction = (ScoringPhaseAction) action;
            // There is nothing to restore here; the undo goes on to the entries beneath.
            DoFollowupUndo(game, activeplayer, messageManager);

        }

        /// <summary>
        /// Queues this round's scoring. For each player there is a focus change, then, for each
        /// scoring card of the round, an evaluation followed by a stats entry. A ContinueAction at
        /// the end closes the round.
        /// </summary>
        private static void ExecuteScoringPhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ScoringPhaseAction scoringPhaseAction = (ScoringPhaseAction) action;
            
            foreach (Guid playerkey in game.PlayerOrder) {
                game.RoundDescription.EnqueuedActions.Add(new ChangePlayerFocusAction() { PlayerId = playerkey });

                foreach (int scoringCardIndex in game.Rounds[game.CurrentRoundIndex]) {
                    RoundScoring scoringCardNow = game.RoundScorings[scoringCardIndex];
                    game.RoundDescription.EnqueuedActions.Add(new EvaluateScoringCardAction() { ScoringCard = scoringCardNow });
                    // OldScore is read at queue time, before any card is scored. For card entries,
                    // though, the stats value comes from GameComponentCreator.GetScore.
                    game.RoundDescription.EnqueuedActions.Add(new AddScoreToStatsAction() { ScoringCardIndex = scoringCardIndex, OldScore = game.Players[playerkey].Score });
                }
            }
            game.RoundDescription.EnqueuedActions.Add(new ContinueAction());
            game.UndoActions.Insert(0, scoringPhaseAction);
            DoFollowupAction(action, game, activeplayer, messageManager);
        }
        #endregion

        #region Setpricephase

        /// <summary>
        /// Puts every drafted tile back into UnplacedTiles and clears offers, prices and the
        /// awaiting list. The next entry popped is the UndoMarkerAction pushed beneath this action,
        /// which ends the chain.
        /// </summary>
        private static void UndoSetPricePhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            SetPricePhaseAction setPricePhaseAction = (SetPricePhaseAction) action;
            foreach (Guid playerkey in game.PlayerOrder) {
                Player player = game.Players[playerkey];
                foreach (int tileId in player.AvailableTiles) {
                    game.UnplacedTiles.Add(tileId);
                }
                player.AvailableTiles.Clear();
                player.TilePrices.Clear();
            }
            game.AwaitingInputFromPlayers.Clear();
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void ExecuteSetPricePhaseAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            SetPricePhaseAction setPricePhaseAction = (SetPricePhaseAction) action;

            game.UndoActions.Insert(0, new UndoMarkerAction()); // Need Undo marker after displays (with drafted pieces)
            game.UndoActions.Insert(0, setPricePhaseAction);

            // Each player draws three tiles at random from UnplacedTiles. A drawn tile is removed
            // at once, so no tile goes to two players. The pool needs at least three tiles per
            // player, because indexing an empty list throws.
            for (int x = 0; x < game.PlayerOrder.Count; x++) {
                Guid playerId = game.PlayerOrder[x];
                Player player = game.Players[playerId];
                player.AvailableTiles.Clear();
                player.TilePrices.Clear();
                
                for (int i = 0; i < 3; i++) {
                    int tileId = game.UnplacedTiles[game.RandGenerator.Next(game.UnplacedTiles.Count)];
                    player.AvailableTiles.Add(tileId);
                    game.UnplacedTiles.Remove(tileId);
                }

                messageManager.DisplayDraftedTiles(player.Id, new List<int>(player.AvailableTiles));
            }
 
            // All players are awaited for their prices, each with a due time.
            game.AwaitingInputFromPlayers = new List<Guid>(game.PlayerOrder);
            foreach (Guid playerkey in game.PlayerOrder) {
                TurnTimeHelper.SetPlayerDueTime(game, playerkey);
            }
            // PlayByMail games send prompts one by one, as in the construction phase. Otherwise
            // every awaiting player is prompted, from the end of the list back, until
            // StopContinuing is set.
            if (game.MetaGameInfos.GameType == GameType.PlayByMail) {
                if (game.AsyncAIPriceing) {
                    foreach (Guid playerkey in game.AwaitingInputFromPlayers) {
                        if (game.Players[playerkey].IsAI) {
                            messageManager.InteractionPlayerTurn(playerkey);
                            messageManager.InteractionSetPricePhase(playerkey);
                            break;
                        }
                    }
                }

                Guid nextPlayerId = game.GetNextAwaitingId(!game.AsyncAIPriceing);
                if (nextPlayerId != Guid.Empty) {
                    messageManager.InteractionPlayerTurn(nextPlayerId);
                    messageManager.InteractionSetPricePhase(nextPlayerId);
                }
            }
            else {
                for (int i = game.AwaitingInputFromPlayers.Count - 1; i >= 0 && !game.StopContinuing; i--) {
                    Guid playerId = game.AwaitingInputFromPlayers[i];
                    messageManager.InteractionPlayerTurn(playerId);
                    messageManager.InteractionSetPricePhase(playerId);
                }
            }
        }

        /// <summary>
        /// Charges each player the sum of their prices and returns the one tile priced -1 to
        /// UnplacedTiles, recording the old gold and the returned tiles for undo. The discarded
        /// tile stays in AvailableTiles with price -1, which keeps it from being bought. Purchasing
        /// then starts with the first player in order.
        /// </summary>
        private static void ExecutePricePhaseResolveAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            PricePhaseResolveAction pricePhaseResolveAction = (PricePhaseResolveAction) action;
            pricePhaseResolveAction.OldGolds = new Dictionary<Guid, int>();
            pricePhaseResolveAction.RemovedTiles = new List<int>();
            foreach (Guid playerkey in game.PlayerOrder) {
                
                Player player = game.Players[playerkey];
                pricePhaseResolveAction.OldGolds[playerkey] = player.Gold;
                int goldspent = 0;
                // Holds the index of the -1 slot. ExecuteSetTileValuesAction accepts only price
                // lists with exactly one -1; a list without one would leave this at -1, and the
                // indexing below would throw.
                int removeindex = -1;
                for (int i = 0; i < player.TilePrices.Count; i++) {
                    int price = player.TilePrices[i];
                    if (price == -1) {
                        removeindex = i;
                        continue;
                    }
                    goldspent += price;
                    // Example: prices -1, 4 and 6 take 10 gold and send the first tile back to the
                    // pool.
                    player.Gold -= price;
                }
                game.UnplacedTiles.Add(player.AvailableTiles[removeindex]);
                pricePhaseResolveAction.RemovedTiles.Add(player.AvailableTiles[removeindex]);
                
                messageManager.DisplayFocusPlayer(player.Id, game.CurrentRoundIndex, game.GamePhase);
                messageManager.DisplaySetTilePrices(player.Id, new List<int>(player.TilePrices));
                messageManager.DisplayDiscardedTile(playerkey, player.AvailableTiles[removeindex]);
            }

            game.GamePhase = GamePhase.PurchasingPhase;

            game.RoundDescription.EnqueuedActions.Add(new PurchasingPhaseAction());
            // Focus switches to the first player so that the queued PurchasingPhaseAction starts
            // with them.
            activeplayer = game.Players[game.PlayerOrder[0]];

            game.UndoActions.Insert(0, pricePhaseResolveAction);

            DoFollowupAction(pricePhaseResolveAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Moves the game along within the current phase or out of it. The phase before the move is
        /// saved, and the action is pushed for undo, before anything changes.
        /// </summary>
        private static void ExecuteContinueAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            ContinueAction continueaction = (ContinueAction) action;
            continueaction.OldGamePhase = game.GamePhase;
            game.UndoActions.Insert(0, continueaction);
            switch (game.GamePhase) {
                case GamePhase.SetPricePhase:
                    // Once nobody owes input or an end of turn, prices are resolved. Otherwise, in
                    // PlayByMail games, the next player is prompted: an awaiting AI first when
                    // AsyncAIPriceing is set, else the next awaiting id. That id is looked up only
                    // when the active player is not AI or async pricing is off. Outside
                    // PlayByMail, every player was already prompted when the phase began.
                    if (game.AwaitingInputFromPlayers.Count == 0 && game.AwaitingEndTurnFromPlayers.Count == 0) {
                        game.RoundDescription.EnqueuedActions.Add(new PricePhaseResolveAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    else if (game.MetaGameInfos.GameType == GameType.PlayByMail) {
                        Guid id = Guid.Empty;
                        if (game.AsyncAIPriceing) {
                            foreach (Guid playerkey in game.AwaitingInputFromPlayers) {
                                if (game.Players[playerkey].IsAI) {
                                    id = playerkey;
                                    break;
                                }
                            }
                        }
                        if (id == Guid.Empty && (!activeplayer.IsAI || !game.AsyncAIPriceing)) id = game.GetNextAwaitingId(!game.AsyncAIPriceing);
                        if (id != Guid.Empty) {
                            messageManager.InteractionPlayerTurn(id);
                            messageManager.InteractionSetPricePhase(id);
                        }
                    }
                    break;

                case GamePhase.PurchasingPhase:
                    // Purchasing goes round PlayerOrder one player at a time. Guid.Empty from
                    // GetNextPlayerInOrder means the last buyer has finished, so the phase
                    // resolves.
                    Guid nextPlayerId = game.GetNextPlayerInOrder(activeplayer.Id);
                    if (nextPlayerId == Guid.Empty) {
                        game.RoundDescription.EnqueuedActions.Add(new PurchasingPhaseResolveAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    else {
                        // The next buyer becomes activeplayer for the queued
                        // PurchasingPhaseAction, which adds them to the awaiting list;
                        // UndoContinueAction removes that entry.
                        activeplayer = game.Players[nextPlayerId];
                        game.RoundDescription.EnqueuedActions.Add(new PurchasingPhaseAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    break;

                case GamePhase.ConstructionPhase:
                    // Resolves construction when nobody is left to place tiles or end a turn.
                    // Otherwise, in PlayByMail, it prompts an awaiting AI first when
                    // AsyncAIConstruction is set, else the next awaiting id.
                    if (game.AwaitingInputFromPlayers.Count == 0 && game.AwaitingEndTurnFromPlayers.Count == 0) {
                        game.RoundDescription.EnqueuedActions.Add(new ConstructionPhaseResolveAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    else if (game.MetaGameInfos.GameType == GameType.PlayByMail) {
                        Guid id = Guid.Empty;
                        if (game.AsyncAIConstruction) {
                            foreach (Guid playerkey in game.AwaitingInputFromPlayers) {
                                if (game.Players[playerkey].IsAI) {
                                    id = playerkey;
                                    break;
                                }
                            }
                        }
                        if (id == Guid.Empty) id = game.GetNextAwaitingId(!game.AsyncAIConstruction);
                        if (id != Guid.Empty) {
                            messageManager.InteractionPlayerTurn(id);
                            messageManager.InteractionConstructionPhase(id, new List<int>(game.Players[id].TilesToPlace), false);
                        }
                    }
                    break;

                case GamePhase.ScoringPhase:
                    // Stores each player's gold and score at the end of the round in the last
                    // RoundStats entry, the one ExecuteIncomePhaseAction created.
                    foreach (var player in game.Players) {
                        game.RoundStats[game.RoundStats.Count - 1].PlayerGolds[player.Key] = player.Value.Gold;
                        game.RoundStats[game.RoundStats.Count - 1].PlayerScores[player.Key] = player.Value.Score;
                    }

                    // After the increment, a value equal to Rounds.Count means the last round has
                    // been scored. Example: with 4 rounds, leaving round index 3 gives 4 and ends
                    // the game. Otherwise the player order is rotated and the next round's income
                    // is queued.
                    game.CurrentRoundIndex++;
                    if (game.CurrentRoundIndex == game.Rounds.Count) {
                        game.GamePhase = GamePhase.EndScoringPhase;
                        game.RoundDescription.EnqueuedActions.Add(new EndScoringPhaseAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    else {
                        game.PlayerOrder = game.GetNextPlayerOrder(game.PlayerOrder[0]);
                        game.GamePhase = GamePhase.IncomePhase;
                        game.RoundDescription.EnqueuedActions.Add(new IncomePhaseAction());
                        DoFollowupAction(continueaction, game, activeplayer, messageManager);
                    }
                    break;

                case GamePhase.EndScoringPhase:
                    // This is the last step: GameLogicController.EndPhase takes over, and no
                    // further action is queued.
                    game.GamePhase = GamePhase.EndPhase;
                    GameLogicController.EndPhase(game, messageManager);
                    break;


            }
        }

        #endregion
        
        #region executeMessages

        /// <summary>
        /// Puts the player back on the input list and off the end-turn list, reversing the last
        /// moves of ExecuteSetTileValuesAction.
        /// </summary>
        private static void UndoSetTileValuesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            SetTileValuesAction setTileValuesAction = (SetTileValuesAction) action;
            game.AwaitingEndTurnFromPlayers.Remove(activeplayer.Id);
            game.AwaitingInputFromPlayers.Insert(0, activeplayer.Id);
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        private static void UndoStartGameAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            StartGameAction startGameAction = (StartGameAction) action;
            // The start of the game is the bottom of the undo stack, and reaching it throws.
            throw new Exception("Shouldn't undo start game");
        }

        /// <summary>
        /// Starts the first round: round index 0, IncomePhase, and an IncomePhaseAction queued
        /// next.
        /// </summary>
        private static void ExecuteStartGameAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            StartGameAction startGameAction = (StartGameAction) action;
            game.GamePhase = GamePhase.IncomePhase;
            game.CurrentRoundIndex = 0;
            game.RoundDescription.EnqueuedActions.Add(new IncomePhaseAction());
            game.UndoActions.Insert(0, startGameAction);
            DoFollowupAction(startGameAction, game, activeplayer, messageManager);
        }

        /// <summary>
        /// Accepts a player's three prices. Exactly one must be -1 (the discarded tile), the other
        /// two must be positive, and their sum must not exceed the player's gold; any violation
        /// throws before state changes. On success the prices are stored, and the player moves to
        /// the end-turn list above a new UndoMarkerAction.
        /// </summary>
        private static void ExecuteSetTileValuesAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            SetTileValuesAction setTileValuesAction = (SetTileValuesAction) action;

            if (setTileValuesAction.Prices.Count != 3) throw new Exception("There should be 3 prices");
            bool axeSet = false;
            int priceSum = 0;
            foreach (int price in setTileValuesAction.Prices) {
                if (price == -1) {
                    if (axeSet) throw new Exception("Cannot have 2 axes");
                    axeSet = true;
                }
                else {
                    if (price <= 0) throw new Exception("Price cannot be 0 or negative");
                }
                // Only the real prices count against gold. Example: prices -1, 4 and 6 give 10.
                if (price > 0) priceSum += price;
            }
            if (!axeSet) throw new Exception("No axe was set");
            if (priceSum > activeplayer.Gold) throw new Exception("Cant afford prices set");

            // A copy of the submitted list is stored, so later edits to the action do not reach
            // the player.
            activeplayer.TilePrices = new List<int>(setTileValuesAction.Prices);
            game.AwaitingEndTurnFromPlayers.Add(activeplayer.Id);
            game.AwaitingInputFromPlayers.Remove(activeplayer.Id);
            TurnTimeHelper.SetPlayerTimeQuota(game, activeplayer.Id);
            game.UndoActions.Insert(0, new UndoMarkerAction());

            game.UndoActions.Insert(0, setTileValuesAction);
            messageManager.InteractionEndTurn(activeplayer.Id);
        }

        /// <summary>
        /// Runs one action for activeplayer. If any precondition fails, the action is skipped: a
        /// new OptionalAction is passed to DoFollowupAction so the queue moves on. Otherwise
        /// UndoPlayer records who the action ran for, and the switch sends it to its Execute
        /// method. An unknown type throws.
        /// </summary>
        public static void CheckAndExecuteAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            // we check for all preconditions of the executed action
            if (action.Preconditions != null) {
                foreach (var precondition in action.Preconditions) {
                    // The first failing precondition ends the checks, and the remaining
                    // preconditions are not evaluated.
                    if (!PreconditionController.EvaluatePrecondition(precondition, game, activeplayer, false)) {
                        DoFollowupAction(new OptionalAction(), game, activeplayer, messageManager);
                        return;
                    }
                }
            }
            action.UndoPlayer = activeplayer.Id;
            switch (action.Type) {
                case ActionType.Optional:
                    ExecuteOptionalAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerRessources:
                    ExecuteEarnScorePerRessourcesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerSquaresOnMap:
                    ExecuteEarnScorePerSquaresOnMapAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerBrochsOnMountains:
                    ExecuteEarnScorePerBrochsOnMountainsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForMostRessources:
                    ExecuteEarnScoreForMostRessourcesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForMostIncome:
                    ExecuteEarnScoreForMostIncomeAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForAnimalsNextToFarms:
                    ExecuteEarnScoreForAnimalsNextToFarmsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCattleOnCastleRoad:
                    ExecuteEarnScoreForCattleOnCastleRoadAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCastleRoadTile:
                    ExecuteEarnScoreForCastleRoadTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForLargestWaterAreaTile:
                    ExecuteEarnScoreForLargestWaterAreaTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCompletedRegion:
                    ExecuteEarnScoreForCompletedRegionAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForBrochFarmLighthouseSet:
                    ExecuteEarnScoreForBrochFarmLighthouseSetAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForShipLighthouseWaterArea:
                    ExecuteEarnScoreForShipLighthouseWaterAreaAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForVerticalLines:
                    ExecuteEarnScoreForVerticalLinesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceTile:
                    ExecutePlaceTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SetTileValues:
                    ExecuteSetTileValuesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.StartGame:
                    ExecuteStartGameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.IncomePhase:
                    ExecuteIncomePhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SetPricePhase:
                    ExecuteSetPricePhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PricePhaseResolve:
                    ExecutePricePhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PurchasingPhase:
                    ExecutePurchasingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PurchasingPhaseResolve:
                    ExecutePurchasingPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.Continue:
                    ExecuteContinueAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ConstructionPhase:
                    ExecuteConstructionPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ConstructionPhaseResolve:
                    ExecuteConstructionPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ScoringPhase:
                    ExecuteScoringPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndScoringPhase:
                    ExecuteEndScoringPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EvaluateScoringCard:
                    ExecuteEvaluateScoringCardAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ChangePlayerFocus:
                    ExecuteChangePlayerFocusAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.GoldToScoreEndgame:
                    ExecuteGoldToScoreEndgameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.AddScoreToStats:
                    ExecuteAddScoreToStatsAction(action, game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + action.Type + " not implemented.");
            }
        }

        #endregion

        #region CompleteActions

        /// <summary>
        /// Finishes the action waiting in RoundDescription.ActionToComplete once input arrives.
        /// Only Optional and PurchasingPhase actions can be completed here; any other type throws.
        /// </summary>
        public static void CompleteAction(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            switch (game.RoundDescription.ActionToComplete.Type) {
                case ActionType.Optional:
                    CompleteOptionalAction(game, activeplayer, messageManager);
                    break;
                case ActionType.PurchasingPhase:
                    CompletePurchasingPhaseAction(game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + game.RoundDescription.ActionToComplete + " not implemented.");
            }
        }
        #endregion
        
        /// <summary>
        /// Dispatches one undo step by action type. Each handler reverses its action from the
        /// values stored on it and usually calls DoFollowupUndo to continue with the next entry. An
        /// unlisted type throws.
        /// </summary>
        public static void UndoAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            switch (action.Type) {
                case ActionType.Optional:
                    UndoOptionalAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerRessources:
                    UndoEarnScorePerRessourcesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerSquaresOnMap:
                    UndoEarnScorePerSquaresOnMapAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScorePerBrochsOnMountains:
                    UndoEarnScorePerBrochsOnMountainsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForMostRessources:
                    UndoEarnScoreForMostRessourcesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForMostIncome:
                    UndoEarnScoreForMostIncomeAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForAnimalsNextToFarms:
                    UndoEarnScoreForAnimalsNextToFarmsAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCattleOnCastleRoad:
                    UndoEarnScoreForCattleOnCastleRoadAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCastleRoadTile:
                    UndoEarnScoreForCastleRoadTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForLargestWaterAreaTile:
                    UndoEarnScoreForLargestWaterAreaTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForCompletedRegion:
                    UndoEarnScoreForCompletedRegionAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForBrochFarmLighthouseSet:
                    UndoEarnScoreForBrochFarmLighthouseSetAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForShipLighthouseWaterArea:
                    UndoEarnScoreForShipLighthouseWaterAreaAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EarnScoreForVerticalLines:
                    UndoEarnScoreForVerticalLinesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PlaceTile:
                    UndoPlaceTileAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SetTileValues:
                    UndoSetTileValuesAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.StartGame:
                    UndoStartGameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.IncomePhase:
                    UndoIncomePhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.SetPricePhase:
                    UndoSetPricePhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PricePhaseResolve:
                    UndoPricePhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PurchasingPhase:
                    UndoPurchasingPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.PurchasingPhaseResolve:
                    UndoPurchasingPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.Continue:
                    UndoContinueAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ConstructionPhase:
                    UndoConstructionPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ConstructionPhaseResolve:
                    UndoConstructionPhaseResolveAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ScoringPhase:
                    UndoScoringPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EndScoringPhase:
                    UndoEndScoringPhaseAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.EvaluateScoringCard:
                    UndoEvaluateScoringCardAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.ChangePlayerFocus:
                    UndoChangePlayerFocusAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.GoldToScoreEndgame:
                    UndoGoldToScoreEndgameAction(action, game, activeplayer, messageManager);
                    break;
                case ActionType.UndoMarker:
                    // Markers stop the undo chain, because their handler does not continue it.
                    UndoMarkerAction(action, game, activeplayer, messageManager);
                    break;
                default:
                    throw new Exception("Action of type " + action.Type + " not implemented.");
            }
        }


    }
}
