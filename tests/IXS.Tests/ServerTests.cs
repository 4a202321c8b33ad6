/*
 * Plays games on IXSGameServer by passing EndTurn sequences of signals that Steps builds from the
 * AI's choice lists, then rebuilds each game from the server's stored description and recorded
 * stream with Replay and compares the two with AssertSameState. Replay creates and starts a new
 * game through GameLogicController and feeds every message through a ReloadMessageManager in
 * order, so the stream must carry everything the description does not. One test mixes a signal
 * seat with a server AI seat over two rounds and then to the end, including a turn that is
 * refused; the other covers an AI take-over and a surrender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Messages;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Messages.Signals;
using garvoVo.Logic.IXS.Model;
using garvoVo.Server;
using Xunit;

namespace IXS.Tests
{
    /// <summary>Games played through the stand-in server, and their recorded streams replayed.</summary>
    public class ServerTests
    {
        private static CustomGameDescription Description(int seats, int seed)
        {
            // Fresh guids each call; names and pictures are numbered by seat index.
            var pairs = Enumerable.Range(0, seats).Select(i => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "P" + i, ImageUrl = "pic" + i }).ToList();
            return new CustomGameDescription
            {
                GameId = Guid.NewGuid(),
                GameType = GameType.MultiplayerAsynchrounous,
                TurnTimeInMinutes = 5,
                SortedPlayerNamePairs = pairs,
                AdditionalGameData = new IXSAdditionalData { RandomSeed = seed, ScoringTiles = new List<int>() }
            };
        }

        /// <summary>A fresh game from the kept description (CreateNewGame, StartGame) with the stream replayed on it.</summary>
        private static Game Replay(CustomGameDescription gd, List<garvoVoMessageBase> stream)
        {
            var controller = new GameLogicController();
            // Built from the same description, so seats and seed match the live game before any
            // message is applied.
            var game = controller.CreateNewGame(gd);
            controller.StartGame(game, null);
            var reload = new ReloadMessageManager();
            reload.SetGame(game);
            foreach (var message in stream) reload.HandleMessage(message);
            return game;
        }

        /// <summary>The steps of the human's turn, drawn from the choice lists as the live game stands when each is taken.</summary>
        private static IEnumerable<object> Steps(Game game, Guid human)
        {
            // An iterator: each step is computed only when EndTurn asks for it, so it sees the
            // game after the previous step took effect.
            var player = game.Players[human];
            switch (game.GamePhase)
            {
                case GamePhase.SetPricePhase:
                    var prices = IXSBaseAI.GetAllSetPricePhaseChoices(game, human);
                    // The middle choice, index 2 of 5 or index 1 of 3.
                    yield return new RequestSetPriceSignal(game.Id, human, prices[prices.Count / 2]);
                    break;
                case GamePhase.PurchasingPhase:
                    var buy = IXSBaseAI.GetAllPurchasingPhaseChoices(game, human)[0];
                    yield return new RequestPurchaseSignal(game.Id, human, buy.Key, buy.Value);
                    break;
                case GamePhase.ConstructionPhase:
                    // The loop body never shrinks TilesToPlace; it ends only as each placement
                    // takes effect between yields.
                    while (player.TilesToPlace.Count > 0)
                    {
                        var order = IXSBaseAI.GetAllConstructionPhaseChoices(game, human, player.TilesToPlace)[0];
                        yield return new RequestCompletePlacementSignal(game.Id, human, order.TileId, order.XPos, order.YPos, order.Orientation);
                    }
                    break;
                default:
                    // Phases without player input, such as the end phase, fail the test.
                    throw new Exception("no input in " + game.GamePhase);
            }
        }

        [Fact]
        public void ASignalSeatAndAServerAISeatPlayAndTheirStreamReplaysToTheSameStateAfterTwoRoundsAndAtTheEnd()
        {
            var server = new IXSGameServer();
            var gd = Description(2, 4711);
            Guid human = gd.SortedPlayerNamePairs[0].Id, ai = gd.SortedPlayerNamePairs[1].Id;
            var id = server.CreateGame(gd, null, new List<Guid> { ai });
            var game = server.GetGame(id);

            // Turns caps the loops against a stalled game; refused makes only the first
            // construction turn get the doubled placement.
            int turns = 0, refused = 0;
            while (game.CurrentRoundIndex < 2)
            {
                Assert.True(turns++ < 30, "the game stalls in " + game.GamePhase);
                Assert.Contains(human, game.AwaitingInputFromPlayers);
                var steps = Steps(game, human);
                if (game.GamePhase == GamePhase.ConstructionPhase && refused++ == 0)
                {
                    // A turn whose second step is refused is taken back whole: its first step goes again.
                    var place = steps.First();
                    // The same placement twice: the second is refused and the whole turn must
                    // fail.
                    Assert.ThrowsAny<Exception>(() => server.EndTurn(id, human, new[] { place, place }));
                    // After the refused turn the first placement goes again, and a new Steps
                    // enumeration, run only after it is applied, yields the rest.
                    steps = new[] { place }.Concat(Steps(game, human));
                }
                server.EndTurn(id, human, steps);
            }
            // After two full rounds play is back at pricing.
            Assert.Equal(GamePhase.SetPricePhase, game.GamePhase);
            var stream = server.GetStream(id);
            Assert.All(stream, m => Assert.Equal(id, m.GameId));
            foreach (var seat in new[] { human, ai })
            {
                Assert.Contains(stream, m => m is RequestSetPriceMessage p && p.PlayerId == seat);
                Assert.Contains(stream, m => m is RequestPurchaseMessage p && p.PlayerId == seat);
                Assert.Contains(stream, m => m is NotifyEndTurnMessage e && e.PlayerId == seat);
            }
            // XPos of 0 or more marks a placement on the board rather than a pass.
            Assert.Contains(stream, m => m is RequestPlaceTileMessage p && p.PlayerId == ai && p.XPos >= 0);
            // Entries of 255 are not counted as tiles; the AI must hold more than one other entry.
            Assert.True(game.Players[ai].Tiles.Count(t => t != 255) > 1, "the AI seat built nothing");
            AssertSameState(game, Replay(server.GetDescription(id), stream));

            // On to the end of the game, and the whole stream replayed once more.
            while (!game.MetaGameInfos.GameEnded)
            {
                // The count carries on from the first loop, so 100 caps all turns of the game.
                Assert.True(turns++ < 100, "the game stalls in " + game.GamePhase);
                server.EndTurn(id, human, Steps(game, human));
            }
            var replay = Replay(server.GetDescription(id), server.GetStream(id));
            AssertSameState(game, replay);
            // The server AI seat stays an AI and never counts as dropped out.
            Assert.True(replay.Players[ai].IsAI && !replay.Players[ai].DroppedOut);
            Assert.Equal(GamePhase.EndPhase, replay.GamePhase);
            Assert.Equal(game.MetaGameInfos.WinnerId, replay.MetaGameInfos.WinnerId);
        }

        private static void AssertSameState(Game game, Game replay)
        {
            // Phase, round, waiting seats, unplaced tiles and each seat's gold, score, tiles and
            // available tiles must all match.
            Assert.Equal(game.GamePhase, replay.GamePhase);
            Assert.Equal(game.CurrentRoundIndex, replay.CurrentRoundIndex);
            Assert.Equal(game.AwaitingInputFromPlayers, replay.AwaitingInputFromPlayers);
            Assert.Equal(game.UnplacedTiles, replay.UnplacedTiles);
            foreach (var seat in game.PlayerGuidsSorted)
            {
                Player live = game.Players[seat], again = replay.Players[seat];
                Assert.Equal(live.Gold, again.Gold);
                Assert.Equal(live.Score, again.Score);
                Assert.Equal(live.Tiles, again.Tiles);
                Assert.Equal(live.AvailableTiles, again.AvailableTiles);
            }
        }

        [Fact]
        public void AnAITakeOverAndASurrenderReplayFromTheStream()
        {
            var server = new IXSGameServer();
            var gd = Description(3, 99);
            // No AI seats are passed here: all three start as human seats.
            var id = server.CreateGame(gd);
            var game = server.GetGame(id);
            Guid first = game.PlayerGuidsSorted[0], second = game.PlayerGuidsSorted[1], third = game.PlayerGuidsSorted[2];

            server.EndTurn(id, first, Steps(game, first));
            server.AITakeOver(id, third);      // two humans remain: the game goes on, the AI prices for the third seat
            Assert.False(game.MetaGameInfos.GameEnded);
            // Only the second seat is still awaited after the first priced and the AI priced for
            // the third.
            Assert.Equal(new[] { second }, game.AwaitingInputFromPlayers);
            // The surrender leaves the first seat as the only human still in, and the replay shows
            // the game ended with it as winner.
            server.Surrender(id, second);

            var stream = server.GetStream(id);
            Assert.Contains(stream, m => m is NotifyAiTakeOverMessage t && t.PlayerId == third);
            Assert.Contains(stream, m => m is RequestSetPriceMessage p && p.PlayerId == third);
            // The surrender is the last message recorded.
            Assert.IsType<NotifySurrenderActionStreamMessage>(stream.Last());

            var replay = Replay(server.GetDescription(id), stream);
            Assert.True(replay.MetaGameInfos.GameEnded);
            Assert.Equal(GamePhase.EndPhase, replay.GamePhase);
            Assert.Equal(first, replay.MetaGameInfos.WinnerId);
            Assert.True(replay.Players[third].IsAI && replay.Players[third].DroppedOut);
            // After the take-over the third seat shows the "ai_0" picture.
            Assert.Equal("ai_0", replay.Players[third].ImageUrl);
            Assert.True(replay.Players[second].DroppedOut);
            // A seat that surrendered scores -1.
            Assert.Equal(-1, replay.Players[second].Score);
            Assert.False(replay.Players[first].DroppedOut);
            Assert.Equal(game.MetaGameInfos.PlayerIdRankDictionary, replay.MetaGameInfos.PlayerIdRankDictionary);
            // The AI's pricing for the third seat replays to the same prices.
            Assert.Equal(game.Players[third].TilePrices, replay.Players[third].TilePrices);
            foreach (var seat in game.PlayerGuidsSorted) Assert.Equal(game.Players[seat].Gold, replay.Players[seat].Gold);
        }
    }
}
