/*
 * Drives GameLogicController's request methods directly on a Game from Recorder.NewGame, passing a
 * Recorder as the message manager so its Calls log and Victory list show what was sent. The Boards
 * helpers (Seat, Price, ToConstruction, Place, Discard and the tile sets) bring a game to the
 * phase a test needs. A request parks its player in AwaitingEndTurnFromPlayers. The phase's
 * effects show only after the last awaited RequestEndTurn: charging prices, handing out tiles,
 * building regions, scoring and rotating the turn order. The last tests cover undo, surrender and
 * AI take-overs, with the ranks and winner they leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Xunit;
using static IXS.Tests.Boards;

namespace IXS.Tests
{
    /// <summary>One test per player request, as a client or server sends it.</summary>
    public class RequestTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test starts with an empty log.
        /// </summary>
        readonly Recorder mm = new Recorder();

        [Fact]
        public void SetPriceAwaitsEndTurnAndTheResolveChargesThePricesAndReturnsTheDiscard()
        {
            var g = Recorder.NewGame(2, 11, mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            // Copies taken before pricing, so tiles can be named by their dealt position.
            var dealtA = g.Players[a].AvailableTiles.ToList();
            var dealtB = g.Players[b].AvailableTiles.ToList();

            // Prices follow hand position and -1 marks the discard, here position 0; after a
            // prices, only b is awaited for input, and a's end turn alone leaves the phase
            // unchanged.
            GameLogicController.RequestSetPrice(g, a, mm, new List<int> { -1, 2, 3 });
            Assert.Equal(new[] { b }, g.AwaitingInputFromPlayers);
            Assert.Equal(new[] { a }, g.AwaitingEndTurnFromPlayers);
            Assert.Equal("endturn " + a, mm.Calls.Last());
            GameLogicController.RequestEndTurn(g, a, mm);
            Assert.Equal(GamePhase.SetPricePhase, g.GamePhase);

            GameLogicController.RequestSetPrice(g, b, mm, new List<int> { 2, -1, 1 });
            GameLogicController.RequestEndTurn(g, b, mm);
            // At the resolve, a: 5 - (2 + 3) = 0 and b: 5 - (2 + 1) = 2.
            Assert.Equal(GamePhase.PurchasingPhase, g.GamePhase);
            // Income 5, less the two real prices.
            Assert.Equal(0, g.Players[a].Gold);
            Assert.Equal(2, g.Players[b].Gold);
            // The -1 positions, dealtA[0] and dealtB[1], return to the unplaced pool; priced tiles
            // stay out.
            Assert.Contains(dealtA[0], g.UnplacedTiles);
            Assert.Contains(dealtB[1], g.UnplacedTiles);
            Assert.DoesNotContain(dealtA[1], g.UnplacedTiles);
        }

        [Fact]
        public void PurchasePaysTheSellerTwiceThePriceAndTheResolveHandsOutTheUnsoldTiles()
        {
            var g = Recorder.NewGame(2, 12, mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            // After pricing, a has 5 - 2 = 3 gold and b has 5 - 5 = 0.
            Price(g, mm, new[] { -1, 1, 1 }, new[] { -1, 1, 4 });
            var offeredA = g.Players[a].AvailableTiles.ToList();
            var offeredB = g.Players[b].AvailableTiles.ToList();

            // a pays b's price of 1 (3 down to 2), b receives 2 × 1, and b's position 1 drops to
            // -1.
            GameLogicController.RequestPurchase(g, a, mm, b, offeredB[1]);
            Assert.Equal(2, g.Players[a].Gold);
            Assert.Equal(0 + 2, g.Players[b].Gold);
            Assert.Equal(new[] { -1, -1, 4 }, g.Players[b].TilePrices);
            Assert.Equal(new[] { a }, g.AwaitingEndTurnFromPlayers);
            GameLogicController.RequestEndTurn(g, a, mm);
            Assert.Equal(new[] { b }, g.AwaitingInputFromPlayers);

            // Guid.Empty with -1 is a pass and moves no gold.
            GameLogicController.RequestPurchase(g, b, mm, Guid.Empty, -1);
            Assert.Equal(2, g.Players[b].Gold);
            GameLogicController.RequestEndTurn(g, b, mm);

            Assert.Equal(GamePhase.ConstructionPhase, g.GamePhase);
            // At the resolve a gets its purchase plus its own two unsold priced tiles, and b only
            // its unsold one; order is ignored.
            Assert.Equal(new[] { offeredB[1], offeredA[1], offeredA[2] }.OrderBy(t => t), g.Players[a].TilesToPlace.OrderBy(t => t));
            Assert.Equal(new[] { offeredB[2] }, g.Players[b].TilesToPlace);
            Assert.Contains("construct " + a, mm.Calls);
            Assert.Contains("construct " + b, mm.Calls);
        }

        [Fact]
        public void PlacementsWaitForTheResolveWhichBuildsRegionsRoadsIncomeAndScrolls()
        {
            var g = Recorder.NewGame(2, 13, mm, new List<int> { 2, 3, 4, 5 });
            Guid a = Seat(g, 0), b = Seat(g, 1);
            ToConstruction(g, mm, Tiles(Rich), Tiles(Scroll).Append(Pasture).ToArray());

            Place(g, mm, a, Rich.Take(1).ToArray());
            // Cells index as y * 37 + x; before the resolve this cell reads 255, and the tile ids
            // are checked only after the end turns below.
            Assert.Equal(255, g.Players[a].Tiles[19 * 37 + 18]);
            Assert.Equal("construct " + a, mm.Calls.Last());
            // Only with its hand empty does a move to awaiting end turn.
            Place(g, mm, a, Rich.Skip(1).ToArray());
            Assert.Equal(new[] { a }, g.AwaitingEndTurnFromPlayers);

            // A discard is refused while any tile in hand still fits.
            Assert.ThrowsAny<Exception>(() => Discard(g, mm, b, Pasture));
            // Once Scroll is placed, Pasture fits nowhere and its discard is accepted.
            Place(g, mm, b, Scroll);
            Discard(g, mm, b, Pasture);
            GameLogicController.RequestEndTurn(g, a, mm);
            GameLogicController.RequestEndTurn(g, b, mm);

            var pa = g.Players[a];
            foreach (var p in Rich) Assert.Equal(p[0], pa.Tiles[p[2] * 37 + p[1]]);
            Assert.Contains(Pasture, g.UnplacedTiles);
            // Sheep 1+1, whisky 1+1, ship, cattle, broch, farm, lighthouse 1+1, wanderer.
            Assert.Equal(new[] { 2, 2, 1, 1, 1, 1, 2, 1 }, pa.LandscapeObjects);

            // Regions are looked up by the ids in tile 1's RegionIds, here entries 0 and 4.
            var water = pa.Regions[g.LandscapeTiles[1].RegionIds[0]];
            Assert.Equal((LandscapeType.Water, 0), (water.LandscapeType, water.OpenEdges));
            Assert.Equal(new[] { 1, 11, 13 }, water.TileIds.OrderBy(t => t));
            Assert.Equal((1, 1), (water.LandscapeObjects[(int)LandscapeObjectType.Ship], water.LandscapeObjects[(int)LandscapeObjectType.Lighthouse]));
            var centre = pa.Regions[g.LandscapeTiles[1].RegionIds[4]];
            Assert.Equal((LandscapeType.Mountain, 0, 1), (centre.LandscapeType, centre.OpenEdges, centre.TileIds.Count));
            // Only those two regions, the water and the one-tile mountain centre, are complete.
            Assert.Equal(2, pa.Regions.Values.Count(r => r.IsComplete()));

            // Only tile 11 continues the castle's road, so only its whisky raises the income.
            Assert.Equal(new[] { 74, 11 }, pa.TileList.Where(t => g.LandscapeTiles[t].ConnectedToCastle));
            Assert.Equal(5 + 1, pa.WhiskyIncome);
            // Tile 49's bonus is queued for b alone; a's queue stays empty.
            Assert.Equal(new[] { g.LandscapeTiles[49].BonusScore }, g.Players[b].RoundScoringActions);
            Assert.Empty(pa.RoundScoringActions);
        }

        [Fact]
        public void EndTurnsRunTheRoundsPhasesInOrderAndRotateTheTurnOrder()
        {
            // Card evaluations land in the same Calls log as price requests, so their order can be
            // checked.
            var log = new CardLog();
            var g = Recorder.NewGame(2, 14, log);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            Assert.Equal(new[] { 5, 5 }, g.PlayerGuidsSorted.Select(id => g.Players[id].Gold));

            Price(g, log, new[] { -1, 1, 1 }, new[] { -1, 1, 1 });
            // Purchasing starts with a, the first in turn order.
            Assert.Equal((GamePhase.PurchasingPhase, a), (g.GamePhase, g.AwaitingInputFromPlayers.Single()));
            GameLogicController.RequestPurchase(g, a, log, Guid.Empty, -1);
            GameLogicController.RequestEndTurn(g, a, log);
            Assert.Equal((GamePhase.PurchasingPhase, b), (g.GamePhase, g.AwaitingInputFromPlayers.Single()));
            GameLogicController.RequestPurchase(g, b, log, Guid.Empty, -1);
            GameLogicController.RequestEndTurn(g, b, log);
            Assert.Equal(GamePhase.ConstructionPhase, g.GamePhase);

            foreach (var id in new[] { a, b })
            {
                while (g.Players[id].TilesToPlace.Count > 0)
                {
                    // Places the first legal choice on each pass; the loop ends because each
                    // placement takes the tile out of TilesToPlace.
                    var o = TileController.GetAllChoices(g, id, g.Players[id].TilesToPlace)[0];
                    GameLogicController.RequestPlaceTile(g, id, log, o.TileId, o.XPos, o.YPos, o.Orientation);
                }
                GameLogicController.RequestEndTurn(g, id, log);
            }

            // Round 1 begins with the order rotated from a, b to b, a.
            Assert.Equal((GamePhase.SetPricePhase, 1), (g.GamePhase, g.CurrentRoundIndex));
            Assert.Equal(new[] { b, a }, g.PlayerOrder);
            // Round 0's only card, once for each player; then income, and prices asked in reverse turn order.
            Assert.Equal(new[] { "card 0", "card 0" }, log.Calls.Where(c => c.StartsWith("card")));
            // Each spent 1 + 1 on prices and bought nothing, so 5 - 2 = 3 remains before the
            // income.
            Assert.Equal(g.PlayerGuidsSorted.Select(id => 3 + g.Players[id].WhiskyIncome), g.PlayerGuidsSorted.Select(id => g.Players[id].Gold));
            // Counting from the last card entry, a is asked before b, the reverse of the new order
            // b, a.
            Assert.Equal(new[] { "price " + a, "price " + b }, log.Calls.Skip(log.Calls.LastIndexOf("card 0")).Where(c => c.StartsWith("price")));
        }

        [Fact]
        public void UndoTakesBackAPurchaseAlsoAfterItsEndTurn()
        {
            var g = Recorder.NewGame(2, 15, mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            Price(g, mm, new[] { -1, 1, 1 }, new[] { -1, 1, 4 });
            var tile = g.Players[b].AvailableTiles[1];

            GameLogicController.RequestPurchase(g, a, mm, b, tile);
            GameLogicController.RequestEndTurn(g, a, mm);
            // Undo after the end turn takes back both the end turn and the purchase.
            GameLogicController.RequestUndo(g);
            AssertBeforePurchase();
            GameLogicController.RequestPurchase(g, a, mm, b, tile);
            GameLogicController.RequestUndo(g);
            AssertBeforePurchase();

            // Gold of 3 and 0 is what Price left; b's position 1 is back at price 1 and a is
            // awaited again.
            void AssertBeforePurchase()
            {
                Assert.Equal((GamePhase.PurchasingPhase, 3, 0), (g.GamePhase, g.Players[a].Gold, g.Players[b].Gold));
                Assert.Empty(g.Players[a].TilesToPlace);
                Assert.Equal(new[] { -1, 1, 4 }, g.Players[b].TilePrices);
                Assert.Equal(new[] { a }, g.AwaitingInputFromPlayers);
                Assert.Empty(g.AwaitingEndTurnFromPlayers);
            }
        }

        [Fact]
        public void SurrenderEndsTheGameAtOnceAndEqualScoresShareARank()
        {
            var g = Recorder.NewGame(4, 16, mm);
            var p = g.PlayerGuidsSorted.Select(id => g.Players[id]).ToArray();
            // Gold counts as a tie-break in steps of 5: 7 and 9 tie, 10 beats them.
            (p[0].Score, p[0].Gold) = (10, 7);
            (p[1].Score, p[1].Gold) = (10, 9);
            (p[2].Score, p[2].Gold) = (10, 10);

            // By integer division 7 / 5 = 9 / 5 = 1 and 10 / 5 = 2, so p[2] wins and p[0] and p[1]
            // tie; p[3]'s surrender ends the game at once.
            GameLogicController.Surrender(g, p[3].Id, mm);

            Assert.Equal((GamePhase.EndPhase, true, p[2].Id), (g.GamePhase, g.MetaGameInfos.GameEnded, g.MetaGameInfos.WinnerId));
            // The surrendering seat's score becomes -1, and it is last in the Victory list.
            Assert.Equal(-1, p[3].Score);
            Assert.Equal(new[] { p[2].Id, p[3].Id }, new[] { mm.Victory[0], mm.Victory[3] });
            // The tied pair may come in either order, so they are sorted by seat first.
            Assert.Equal(new[] { p[0].Id, p[1].Id }, mm.Victory.Skip(1).Take(2).OrderBy(id => g.PlayerGuidsSorted.IndexOf(id)));
            // Rank values grow with standing: the winner has 2, the tied pair 1 each and the
            // surrenderer 0.
            Assert.Equal(new[] { 1, 1, 2, 0 }, p.Select(x => g.MetaGameInfos.PlayerIdRankDictionary[x.Id]));
        }

        [Fact]
        public void TakeOversEndTheGameOnlyWhenFewerThanTwoHumansRemain()
        {
            var g = Recorder.NewGame(3, 17, mm);
            var p = g.PlayerGuidsSorted.Select(id => g.Players[id]).ToArray();

            // p[2] becomes an AI marked dropped out with image ai_0; two humans remain, so play
            // goes on.
            new GameLogicController().SetCasualAIPlayers(g, new List<Guid> { p[2].Id }, mm);
            Assert.Equal((true, true, "ai_0"), (p[2].IsAI, p[2].DroppedOut, p[2].ImageUrl));
            Assert.False(g.MetaGameInfos.GameEnded);
            Assert.Null(mm.Victory);

            // This leaves one human, which ends the game with p[0] first and ranks 1, 0, 0.
            GameLogicController.AITakeOver(g, p[1].Id, mm);
            Assert.True(g.MetaGameInfos.GameEnded);
            Assert.Equal(p[0].Id, mm.Victory[0]);
            Assert.Equal(new[] { 1, 0, 0 }, p.Select(x => g.MetaGameInfos.PlayerIdRankDictionary[x.Id]));

            GameLogicController.AITakeOver(g, p[0].Id, mm);
            Assert.False(p[0].IsAI);
        }

        /// <summary>Records which scoring cards are evaluated.</summary>
        class CardLog : Recorder
        {
            public override void DisplayEvaluatingScoringCard(int scoringcardIndex) { Calls.Add("card " + scoringcardIndex); }
        }
    }
}
