/*
 * Builds, starts, drives and ends IXS games on top of the shared controller base. Setup goes
 * through the seeded CreateNewGame, which fills a Game with tiles, players, round lists and round
 * scorings, and leaves the first seated player awaiting input. StartGame then runs
 * StartGameAction. Player requests and server AI moves are checked against
 * AwaitingInputFromPlayers and GamePhase before they reach ActionController. Surrender and AI
 * takeover mark players as dropped out and can call EndPhase, which scores the players, picks the
 * winner and ranks the seats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Logic.IXS.Messages.Signals;
using garvoVo.BaseLogic.Tools;
using garvoVo.BaseLogic.AI;

namespace garvoVo.Logic.IXS.Controller
{
    public class GameLogicController : GameLogicControllerBase<Game, Player, Statistics>
    {
        /// <summary>
        ///     this function must be overridden by a specific game controller if thats controller wants to support custom games
        ///     it needs to create a new game based on the given game description
        /// </summary>
        /// <param name="gd">game description to base the new game on</param>
        /// <returns>created new game</returns>
        public override Game CreateNewGame(CustomGameDescription gd)
        {
            // Seats are counted from the sorted pairs, and fewer than two throws before any game
            // object is built.
            var playerCount = gd.SortedPlayerNamePairs.Count;
            if (playerCount < 2)
                throw new Exception("you need at least 2 players for IXS");



            // AdditionalGameData must be an IXSAdditionalData here; any other type makes this cast
            // throw an InvalidCastException.
            var additionalData = (IXSAdditionalData)gd.AdditionalGameData;

            // The description's RandomSeed selects the seeded overload, with
            // randomizeScoringTileOrder left false, so the game's generator starts from the stored
            // seed rather than from the clock.
            var game = CreateNewGame(gd.GameType, gd.GameId, gd.TurnTimeInMinutes, gd.SortedPlayerNamePairs, additionalData.Wanderer, additionalData.ScoringTiles, additionalData.RandomSeed, additionalData.AsyncAIPriceing, additionalData.AsyncAIConstruction);
            // PostProcessing, because we want to use the CreateNewGame method for simulation purpose too
            foreach (var pair in gd.SortedPlayerNamePairs)
            {
                game.Players[pair.Id].ImageUrl = pair.ImageUrl;

            }

            return game;
        }

        /// <summary>
        ///     must be overridden if the game has some kind of additional turn data depending on which player the game client sends the game data to
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public override IAdditionalGameData GetAdditionalGameData(Game game)
        {
            // The data is read from the game's NetworkGameInfos, and the cast requires it to be an
            // IXSAdditionalData.
            var additionalData = (IXSAdditionalData)game.NetworkGameInfos.AdditionalGameData;
            // The new object carries the wanderer flag, the scoring tiles and both async AI flags;
            // RandomSeed is not set, so it keeps its default.
            return new IXSAdditionalData
            {
                Wanderer = additionalData.Wanderer,
                ScoringTiles = additionalData.ScoringTiles,
                AsyncAIConstruction = additionalData.AsyncAIConstruction,
                AsyncAIPriceing = additionalData.AsyncAIPriceing
            };
        }


        /// <summary>
        ///     returns a dictionary of player positions
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public override Dictionary<Guid, int> GetCurrentGamePosition(Game game)
        {
            // No positions are reported, so callers get null.
            return null;
        }




        /// <summary>
        /// Set a list of players to casual AIs, which can then be taken over
        /// </summary>
        /// <param name="game"></param>
        /// <param name="ais"></param>
        /// <param name="mm"></param>
        public override void SetCasualAIPlayers<TMessageManager>(Game game, List<Guid> ais, TMessageManager mm)
        {
            // Each id goes through AITakeOver, so once one takeover ends the game, the remaining
            // ids return early there.
            foreach (var ai in ais)
                AITakeOver(game, ai, (IIXSMessageManager)mm);
        }

        public override void StartGame(Game game, IMessageManagerBase messageManager)
        {
            // A null manager is replaced so that the start action always has a manager to report
            // to.
            if (messageManager == null)
                messageManager = new IXSDummyMessageManager();
            foreach (var playerId in game.PlayerGuidsSorted)
            {
                // Time quotas are set for every seat before StartGameAction runs.
                TurnTimeHelper.SetPlayerTimeQuota(game, playerId);
            }
            // The start action is executed as the first seated player.
            ActionController.CheckAndExecuteAction(new StartGameAction(), game, game.Players[game.PlayerGuidsSorted[0]],
                (IIXSMessageManager)messageManager);
        }

        /// <summary>
        /// Inits a new game with the given setup.
        /// </summary>
        /// <param name="sortedPlayerNamePairs"></param>
        /// <param name="wanderer"></param>
        /// <returns></returns>
        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes,
            List<PlayerIdNamePic> sortedPlayerNamePairs, bool wanderer, List<int> scoringtiles, bool asyncaipricing, bool asyncaiconstruction)
        {
            // The seed is the number of milliseconds since local midnight, from 0 to 86,399,999,
            // which fits an int; at 01:00:00.500 it is 3,600,500.
            var seed = (int)((DateTime.Now.Ticks - DateTime.Today.Ticks) / TimeSpan.TicksPerMillisecond);
            return CreateNewGame(gameType, gameId, turnTimeInMinutes, sortedPlayerNamePairs, wanderer, scoringtiles, seed, asyncaipricing, asyncaiconstruction);
        }

        /// <summary>
        /// Inits a new game with the given setup and the given randomseed.
        /// </summary>
        /// <param name="sortedPlayerNamePairs"></param>
        /// <param name="wanderer"></param>
        /// <returns></returns>
        public static Game CreateNewGame(GameType gameType, Guid gameId, int turnTimeInMinutes,
            List<PlayerIdNamePic> sortedPlayerNamePairs, bool wanderer, List<int> scoringtiles, int randSeed, bool asyncaipricing, bool asyncaiconstruction, bool randomizeScoringTileOrder = false)
        {
            // A null list of scoring tiles is treated as empty before it is handed to
            // CreateRoundScorings.
            if (scoringtiles == null) scoringtiles = new List<int>();
            var retgame = new Game
            {
                Id = gameId,
                MetaGameInfos = new MetaGameInfos
                {
                    GameType = gameType,
                    TimeForTurn = TimeSpan.FromMinutes(turnTimeInMinutes),
                    GameStartDate = DateTime.UtcNow
                },

                TurnSteps = new List<TurnStep>(),
                Players = new Dictionary<Guid, Player>(),
                PlayerGuidsSorted = new List<Guid>(),
                RoundDescription = new ActiveRoundDescription(),
                HeroldAdvanceActions = new List<AdvanceTechAction>(),
                MerchantAdvanceActions = new List<AdvanceTechAction>(),
                WarriorAdvanceActions = new List<AdvanceTechAction>(),
                CurrentRoundIndex = 0,
                RoundScorings = new List<RoundScoring>(),
                Rounds = new List<List<int>>(),
                LandscapeTiles = new List<LandscapeTile>(),
                Wanderer = wanderer,
                PlayerOrder = new List<Guid>(),
                NextRegionId = 0,
                UndoActions = new List<IXSActionBase>(),
                RandomSeed = randSeed,
                // The current version of these rules: above 6, tiles joined to the castle road later
                // pay their whisky income.
                NetworkGameInfos = new NetworkGameInfos { Version = 7 },
                Copy = false,
                RoundStats = new List<RoundStat>(),
                AsyncAIPriceing = asyncaipricing,
                AsyncAIConstruction = asyncaiconstruction
            };
            // Every seat gets a due time of now plus one turn length; a repeated player id makes
            // ToDictionary throw here.
            retgame.MetaGameInfos.PlayerDueTimes =
                sortedPlayerNamePairs.Select(pic => pic.Id).ToDictionary(guid => guid, guid => DateTime.UtcNow + retgame.MetaGameInfos.TimeForTurn);
            // The game starts with one empty TurnStep.
            retgame.TurnSteps.Add(new TurnStep());

            // Both the full tile set and the unplaced tiles depend on the wanderer flag.
            retgame.LandscapeTiles = GameComponentCreator.CreateAllTiles(wanderer);
            retgame.UnplacedTiles = GameComponentCreator.CreateUnplacedTiles(wanderer);
            // This generator, built from randSeed, is the one passed to CreateRoundScorings below.
            retgame.RandGenerator = new CoreClrRandom(randSeed);


            for (var i = 0; i < sortedPlayerNamePairs.Count; i++)
            {
                var pair = sortedPlayerNamePairs[i];
                // Seat index i follows the order of sortedPlayerNamePairs, and that order also
                // fixes PlayerGuidsSorted and the initial PlayerOrder.
                retgame.Players[pair.Id] = PlayerController.CreatePlayer(pair.Name, retgame, pair.Id, i);
                retgame.Players[pair.Id].ImageUrl = pair.ImageUrl;
                retgame.PlayerGuidsSorted.Add(pair.Id);
                retgame.PlayerOrder.Add(pair.Id);
                // The player's Tiles entry under 684 is used as an index into LandscapeTiles, and
                // that tile is fixed at (18, 18) for every player.
                var castleindex = retgame.Players[pair.Id].Tiles[684];
                retgame.LandscapeTiles[castleindex].Coordinate = new Coordinate { X = 18, Y = 18 };
            }

            // With five players the first round list holds both 0 and 1, giving five rounds in
            // total; with any other count, 0 and 1 get their own rounds, giving six.
            if (retgame.Players.Count == 5)
            {
                retgame.Rounds.Add(new List<int> { 0, 1 });
            }
            else
            {
                retgame.Rounds.Add(new List<int> { 0 });
                retgame.Rounds.Add(new List<int> { 1 });
            }

            // These four rounds are added for every player count.
            retgame.Rounds.Add(new List<int> { 0, 2 });
            retgame.Rounds.Add(new List<int> { 1, 3 });
            retgame.Rounds.Add(new List<int> { 0, 2, 3 });
            retgame.Rounds.Add(new List<int> { 1, 2, 3 });

            // Scoring tiles are drawn from the seeded generator only after all players have been
            // created.
            retgame.RoundScorings = GameComponentCreator.CreateRoundScorings(retgame.RandGenerator, wanderer, scoringtiles, randomizeScoringTileOrder);
            //update roundsummary
            foreach (var player in retgame.Players.Values)
            {
                foreach (var roundscoring in retgame.RoundScorings)
                {
                    // For each player, the counter of every scoring tile used in this game is
                    // raised by one, keyed by the tile's Id.
                    player.Stats.GamesWithTiles[roundscoring.Id]++;
                }
            }

            // The first seated player is the only one awaited when the game is returned.
            retgame.AwaitingInputFromPlayers.Add(retgame.PlayerGuidsSorted[0]);
            return retgame;
        }

        /// <summary>
        ///     Surrender over a synced game for player
        /// </summary>
        /// <param name="data"></param>
        /// <param name="surrenderid"></param>
        /// <param name="messageManager"></param>
        public static void Surrender(Game data, Guid surrenderid, IIXSMessageManager messageManager)
        {
            // The surrendering player is marked as both AI and dropped out, and the game then ends
            // at once, however many humans remain.
            data.Players[surrenderid].IsAI = true;
            data.Players[surrenderid].DroppedOut = true;
            EndPhase(data, messageManager);
        }
        /// <summary>
        /// Executes end of game commands.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="messageManager"></param>
        public static void EndPhase(Game game, IIXSMessageManager messageManager)
        {
            // The phase and the ended flag are set before scoring, so any later AITakeOver call
            // returns early.
            game.GamePhase = GamePhase.EndPhase;
            game.MetaGameInfos.GameEnded = true;


            // Dropped-out players get -1 as both sort key and Score. The others get Score plus a
            // tie-break of gold rounded down to a multiple of five, times 0.001, so 40 points and
            // 23 gold give 40.02.
            var playerscores = new Dictionary<Guid, float>();
            foreach (var player in game.Players.Values)
            {
                if (player.DroppedOut)
                {
                    playerscores[player.Id] = -1;
                    player.Score = -1;
                }
                else playerscores[player.Id] = player.Score + (player.Gold - player.Gold % 5) * .001f;
            }
            var scoreRoll = playerscores.ToList();
            // The sort is descending by key, so possiblewinners lists every player from best to
            // worst.
            scoreRoll.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
            var possiblewinners = new List<Guid>();
            foreach (var pair in scoreRoll)
            {
                possiblewinners.Add(pair.Key);
            }
            // First throws if there are no players.
            game.MetaGameInfos.WinnerId = possiblewinners.First();



            // DisplayVictory receives the full ordered list, not just the winner.
            messageManager.DisplayVictory(possiblewinners);

            // Calculate Elo Position based on total score
            var eloOrderedSeats = Enumerable.Reverse(scoreRoll).ToList();
            // The list is ascending here, so the lowest key gets rank 0 and the best player gets
            // the highest rank.
            game.MetaGameInfos.PlayerIdRankDictionary = CalculateEloPosition(eloOrderedSeats);
        }

        #region IXS ManualActionRequests

        public static void RequestSetPrice(Game game, Guid playerId, IIXSMessageManager messageManager, List<int> prices)
        {
            // Each request first checks that the player is awaited and that the phase matches,
            // throwing otherwise, before ActionController sees the action.
            if (!game.AwaitingInputFromPlayers.Contains(playerId)) throw new Exception("Not expecting input from this player");
            if (game.GamePhase != GamePhase.SetPricePhase) throw new Exception("Not expecting SetPricePhase reply but " + game.GamePhase);

            ActionController.CheckAndExecuteAction(new SetTileValuesAction { Prices = prices },
            game, game.Players[playerId], messageManager);
        }

        public static void RequestPurchase(Game game, Guid playerId, IIXSMessageManager messageManager, Guid fromPlayer, int tileIndex)
        {
            if (!game.AwaitingInputFromPlayers.Contains(playerId)) throw new Exception("Not expecting input from this player: " + playerId);
            if (game.GamePhase != GamePhase.PurchasingPhase) throw new Exception("Not expecting PurchasingPhase reply but " + game.GamePhase);
            // A purchase fills in the pending PurchasingPhaseAction already held by the round
            // rather than creating a new action; without a pending one, the request throws.
            if (!(game.RoundDescription.ActionToComplete is PurchasingPhaseAction action)) throw new Exception("No purchasing phase action to complete");
            action.FromPlayer = fromPlayer;
            action.TileIndex = tileIndex;

            // The filled-in pending action is then finished through
            // ActionController.CompleteAction.
            ActionController.CompleteAction(game, game.Players[playerId], messageManager);
        }

        public static void RequestPlaceTile(Game game, Guid playerId, IIXSMessageManager messageManager, int tileId, int xPos, int yPos, int orientation)
        {
            if (!game.AwaitingInputFromPlayers.Contains(playerId)) throw new Exception("Not expecting input from this player");
            if (game.GamePhase != GamePhase.ConstructionPhase) throw new Exception("Not expecting ConstructionPhase reply but " + game.GamePhase);

            ActionController.CheckAndExecuteAction(new PlaceTileAction
            { TileId = tileId, XPos = xPos, YPos = yPos, Orientation = orientation },
            game, game.Players[playerId], messageManager);
        }

        public static void RequestEndTurn(Game game, Guid playerId, IIXSMessageManager messageManager)
        {
            // Ending a turn uses the separate AwaitingEndTurnFromPlayers collection, not
            // AwaitingInputFromPlayers.
            if (!game.AwaitingEndTurnFromPlayers.Contains(playerId)) throw new Exception("Not expecting endturn from this player: " + playerId);
            // The player is removed before ContinueAction runs, so a second end-turn request from
            // the same player throws above.
            game.AwaitingEndTurnFromPlayers.Remove(playerId);
            messageManager.DisplayPlayerTurnEnded(playerId);
            ActionController.CheckAndExecuteAction(new ContinueAction(), game, game.Players[playerId], messageManager);
        }

        private static Dictionary<Guid, int> CalculateEloPosition(
            List<KeyValuePair<Guid, float>> points)
        {
            var playerIdRankDictionary = new Dictionary<Guid, int>();

            int rank = 0;
            // This is a dense ranking over ascending keys: the rank rises only when a key is
            // strictly greater than the previous one, so equal keys share a rank. For -1, 30.01,
            // 30.01, 42 the ranks are 0, 1, 1, 2. An empty list makes First throw.
            float previousPoints = points.First().Value;
            foreach (var pair in points)
            {
                if (pair.Value > previousPoints)
                {
                    rank++;
                }
                previousPoints = pair.Value;
                playerIdRankDictionary[pair.Key] = rank;
            }
            return playerIdRankDictionary;
        }

        #endregion

        #region

        public static void RequestUndo(Game game)
        {
            if (game.UndoActions.Count == 0)
            {
                throw new Exception("Nothing left to undo");
            }
            // Undo takes the entry at the front of UndoActions and removes it before undoing it.
            var action = game.UndoActions[0];
            game.UndoActions.RemoveAt(0);
            Player player = null;
            // When the action has no UndoPlayer, null is passed as the player.
            if (action.UndoPlayer != Guid.Empty) player = game.Players[action.UndoPlayer];
            // A new IXSDummyMessageManager is passed, not a manager from a caller.
            ActionController.UndoAction(action, game, player, new IXSDummyMessageManager());
        }

        #endregion

        public override void RunServerAI<TMessageManager>(Game game, TMessageManager mm, IBaseAi ai)
        {
            // The casts require ai to be an IXSHardAI, as CreateServerAI builds, and mm to
            // implement IIXSMessageManager.
            var hardAI = (IXSHardAI)ai;
            var messageManager = (IIXSMessageManager)mm;
            // The first awaited player marked IsAI is taken; if there is none, FirstOrDefault
            // yields Guid.Empty and the call throws.
            var playerId = game.AwaitingInputFromPlayers.FirstOrDefault(guid => game.Players[guid].IsAI);
            if (playerId == Guid.Empty)
            {
                throw new Exception("No AI Player found, but RunServerAI called.");
            }
            var player = game.Players[playerId];
            // Only the construction, set-price and purchasing phases have an AI move; any other
            // phase throws.
            switch (game.GamePhase)
            {
                case GamePhase.ConstructionPhase:
                    hardAI.DoConstructionPhase(game, messageManager, player.Id,
                        player.TilesToPlace);
                    break;

                case GamePhase.SetPricePhase:
                    hardAI.DoSetPricePhase(game, messageManager, player.Id);
                    break;

                case GamePhase.PurchasingPhase:
                    hardAI.DoPurchasingPhase(game, messageManager, player.Id);
                    break;
                default:
                    throw new Exception("Don't know where to start from");
            }
        }

        public override IBaseAi CreateServerAI(Game game)
        {
            return new IXSHardAI(game);
        }

        public static void AITakeOver(Game game, Guid userId, IIXSMessageManager mm)
        {
            // Once the game has ended, a takeover does nothing.
            if (game.MetaGameInfos.GameEnded) return;
            // Taken-over players also count as dropped out, so EndPhase scores them -1.
            game.Players[userId].IsAI = true;
            game.Players[userId].DroppedOut = true;
            game.Players[userId].ImageUrl = "ai_0";
            // Humans are players not marked IsAI. With three players, the first takeover leaves
            // two humans and play goes on; the second leaves one and ends the game.
            var humanCount = game.Players.Values.Count(player => !player.IsAI);
            if (humanCount < 2)
            {
                EndPhase(game, mm);
            }
        }

        public override TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(Game game, Guid garvoVoAccountId, TMessageManager msgman)
        {
            var mm = (IIXSMessageManager)msgman;
            // Each case applies the request to the local game first, so a failed check throws
            // before the request is forwarded through the message manager.
            return new TypeSwitch()
                .Case<RequestCompletePlacementSignal>(step =>
                {
                    RequestPlaceTile(game, garvoVoAccountId, mm, step.TileId, step.XPos,
                        step.YPos, step.Orientation);
                    mm.RequestPlaceTile(garvoVoAccountId, step.TileId, step.XPos, step.YPos, step.Orientation);
                })
                .Case<RequestPurchaseSignal>(step =>
                {
                    RequestPurchase(game, garvoVoAccountId, mm, step.FromplayerId, step.PieceId);
                    mm.RequestPurchase(garvoVoAccountId, step.FromplayerId, step.PieceId);
                })
                .Case<RequestSetPriceSignal>(step =>
                {
                    RequestSetPrice(game, garvoVoAccountId, mm, step.Prices);
                    mm.RequestSetPrice(garvoVoAccountId, step.Prices);
                });
        }

        public override void ServerEndTurn<TMessageManager>(Game game, Guid playerId, TMessageManager messageManager)
        {
            // Ending a server turn goes through the same checks as RequestEndTurn.
            RequestEndTurn(game, playerId, (IIXSMessageManager)messageManager);
        }
    }
}
