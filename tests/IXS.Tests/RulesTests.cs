using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Xunit;
using static IXS.Tests.Boards;

namespace IXS.Tests
{
    /// <summary>The rules the requests rest on.</summary>
    public class RulesTests
    {
        readonly Recorder mm = new Recorder();

        [Fact]
        public void RefusedPricesAndPurchasesChangeNothing()
        {
            var g = Recorder.NewGame(2, 21, mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            // Three prices, exactly one discard, the others positive, their sum within the 5 gold.
            foreach (var bad in new[] { new[] { 1, 2 }, new[] { 1, 2, 2 }, new[] { -1, -1, 2 }, new[] { -1, 0, 2 }, new[] { -1, 3, 3 } })
                Assert.ThrowsAny<Exception>(() => GameLogicController.RequestSetPrice(g, a, mm, bad.ToList()));
            Assert.Contains(a, g.AwaitingInputFromPlayers);
            Assert.Empty(g.Players[a].TilePrices);

            Price(g, mm, new[] { -1, 1, 1 }, new[] { -1, 1, 4 });
            var own = g.Players[a].AvailableTiles;
            var offered = g.Players[b].AvailableTiles;
            // Buying from oneself, the discarded tile, a tile dearer than one's 3 gold, or out of turn.
            Assert.ThrowsAny<Exception>(() => GameLogicController.RequestPurchase(g, a, mm, a, own[1]));
            Assert.ThrowsAny<Exception>(() => GameLogicController.RequestPurchase(g, a, mm, b, offered[0]));
            Assert.ThrowsAny<Exception>(() => GameLogicController.RequestPurchase(g, a, mm, b, offered[2]));
            Assert.ThrowsAny<Exception>(() => GameLogicController.RequestPurchase(g, b, mm, a, own[1]));
            Assert.Equal((3, 0), (g.Players[a].Gold, g.Players[b].Gold));
            Assert.Equal(new[] { -1, 1, 4 }, g.Players[b].TilePrices);
            Assert.Equal(new[] { a }, g.AwaitingInputFromPlayers);
            Assert.Empty(g.Players[a].TilesToPlace);
        }

        [Fact]
        public void ATileGoesOnlyWhereEveryEdgeMatchesAnOccupiedNeighbour()
        {
            var g = Recorder.NewGame(2, 22, mm);
            var a = Seat(g, 0);
            ToConstruction(g, mm, new[] { 11 }, null);

            // Tile 11 (top P, left W, bottom P, right P) next to castle 74 (top P, left M,
            // bottom P, right W): above it needs a pasture bottom, below a pasture top, to its
            // right a water left; its left needs a mountain right, which 11 lacks.
            var legal = TileController.GetAllChoices(g, a, new List<int> { 11 }).Select(o => (o.XPos, o.YPos, o.Orientation));
            Assert.Equal(new[] { (18, 17, 0), (18, 17, 2), (18, 17, 3), (18, 19, 0), (18, 19, 1), (18, 19, 2), (19, 18, 0) }, legal.OrderBy(o => o));

            foreach (var bad in new[] { (11, 19, 18, 1), (11, 17, 18, 0), (11, 18, 18, 0), (11, 10, 10, 0), (12, 18, 19, 0), (11, -1, -1, 0) })
                Assert.ThrowsAny<Exception>(() => GameLogicController.RequestPlaceTile(g, a, mm, bad.Item1, bad.Item2, bad.Item3, bad.Item4));
            Assert.Equal(new[] { 11 }, g.Players[a].TilesToPlace);
            Assert.Empty(g.Players[a].TilePlacementOrders);

            GameLogicController.RequestPlaceTile(g, a, mm, 11, 18, 19, 1);
            Assert.Equal(new[] { new KeyValuePair<int, byte>(19 * 37 + 18, 11) }, g.Players[a].TilePlacementOrders);
        }

        [Fact]
        public void ATileNextToTheCastleJoinsItsRoadOnlyWithARoadExitFacingIt()
        {
            var g = Recorder.NewGame(2, 22, mm);
            var p = g.Players[Seat(g, 0)];
            var tile = g.LandscapeTiles[46];   // one road exit, at its bottom field
            int castle = 18 * 37 + 18;
            foreach (var (cell, facing) in new[] { (castle + 37, Position.Top), (castle + 1, Position.Left), (castle - 1, Position.Right), (castle - 37, Position.Bottom) })
                for (tile.Orientation = 0; tile.Orientation < 4; tile.Orientation++)
                    Assert.Equal(TileController.GetRoadConnection(tile, facing), TileController.WillConnectToCastle(g, p, cell, tile));
        }

        /// <summary>
        /// Seat 0 builds Rich and seat 1 builds Scroll in round 0, whose only card is the first.
        /// Rich: cells (18..19, 18..19) form one square; column 19 holds three tiles; sheep 2,
        /// whisky 2, ship 1, cattle 1, broch 1 (on a mountain field), farm 1, lighthouse 2; the
        /// closed regions are the water of 11, 1 and 13 (with a ship and a lighthouse) and tile
        /// 1's mountain centre; only tile 11 (1 cattle) is on the castle road; the farm on 13
        /// touches 11 (cattle), 1 (sheep) and itself (sheep). Scroll: whisky 3, no ship. Both end
        /// round 0 with 3 gold.
        /// </summary>
        [Theory]
        [InlineData(0, 2)]   // one square, 2 each
        [InlineData(1, 2)]   // two closed regions, 1 each
        [InlineData(2, 2)]   // two sheep
        [InlineData(3, 3)]   // one closed region of 3 tiles or more, 3 each
        [InlineData(4, 1)]   // a mountain region with one broch
        [InlineData(5, 5)]   // one set of broch, farm, lighthouse
        [InlineData(6, 2)]   // whisky 2 against 3: second
        [InlineData(7, 5)]   // ships 1 against 0: first
        [InlineData(8, 3)]   // three animals next to the farm
        [InlineData(9, 5)]   // gold 3 against 3: both first
        [InlineData(10, 2)]  // one cattle on the castle road, 2 each
        [InlineData(11, 3)]  // one water region with ship and lighthouse
        [InlineData(12, 1)]  // one tile on the castle road
        [InlineData(13, 3)]  // one column of three
        [InlineData(14, 6)]  // largest closed water: 3 tiles, 2 each
        [InlineData(15, 2)]  // one closed mountain region, 2 each
        public void EachScoringCardScoresTheBoardAsItsRuleSays(int card, int score)
        {
            var g = Recorder.NewGame(2, 23, mm, Enumerable.Range(0, 16).Where(c => c != card).Take(3).Prepend(card).ToList());
            BuildRound0(g, mm);
            Assert.Equal(1, g.CurrentRoundIndex);
            Assert.Equal(score, g.Players[Seat(g, 0)].Score);
        }

        [Fact]
        public void UndoAcrossTheRoundsEndRestoresGoldTilesScoresAndPhase()
        {
            // Round 0 scores whisky (seat 1: 5, seat 0: 2); round 1 scores squares (none).
            var g = ClosedInRound1(mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            Discard(g, mm, b, Pasture2);
            GameLogicController.RequestEndTurn(g, b, mm);
            var before = Snapshot(g);
            var mark = g.UndoActions.Count;
            // A trial discard of the tile that fits nowhere is allowed and changes nothing.
            Assert.True(TileController.PlacePiece(g, g.Players[a], Pasture, -1, -1, 0, true));
            Assert.Equal(before, Snapshot(g));
            Discard(g, mm, a, Pasture);
            GameLogicController.RequestEndTurn(g, a, mm);
            var after = Snapshot(g);
            Assert.Equal((GamePhase.SetPricePhase, 2), (g.GamePhase, g.CurrentRoundIndex));

            while (g.UndoActions.Count > mark) GameLogicController.RequestUndo(g);
            Assert.Equal(before, Snapshot(g));
            Assert.Equal(new[] { 2f, 5f }, new[] { g.Players[a].Score, g.Players[b].Score });
            Assert.DoesNotContain(Pasture, g.UnplacedTiles);
            Assert.DoesNotContain(Pasture2, g.UnplacedTiles);

            Discard(g, mm, a, Pasture);
            GameLogicController.RequestEndTurn(g, a, mm);
            Assert.Equal(after, Snapshot(g));
        }

        /// <summary>Phase, round, turn order, who is awaited, and per seat gold, score, hand and board; not the dealt tiles.</summary>
        static string Snapshot(Game g) => string.Join(" | ", new object[] { g.GamePhase, g.CurrentRoundIndex, g.RoundStats.Count, string.Join(",", g.PlayerOrder), string.Join(",", g.AwaitingInputFromPlayers) }
            .Concat(g.PlayerGuidsSorted.Select(id => g.Players[id]).Select(p => $"{p.Gold} {p.Score} [{string.Join(",", p.TilesToPlace)}] [{string.Join(",", p.TilePlacementOrders)}] [{string.Join(",", p.TileList)}] {p.Regions.Count}")));
    }
}
