/*
 * Plays one seeded two-seat game to its end by sending random legal requests through the game
 * logic controller, then checks the finished game. PlayedGame is built once for the test class
 * through IClassFixture, so both tests read the same Game and Recorder. The first test checks the
 * final phase, the end-scoring arithmetic and the victory order that the Recorder captured. The
 * second test combines the two seats' Statistics with each other and with a stored copy.
 */
using System;
using System.Linq;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using Xunit;

namespace IXS.Tests
{
    /// <summary>A 2-player game played from StartGame to its end by requests alone, each a random legal choice.</summary>
    public class PlayedGame
    {
        /// <summary>
        /// Passed as the message manager to every request; the first test reads its Victory list.
        /// </summary>
        public readonly Recorder Mm = new Recorder();
        public readonly Game Game;

        public PlayedGame()
        {
            Game = Recorder.NewGame(2, 28, Mm);
            var g = Game;
            // This Random is separate from the game's seed 28 and picks among the legal choices,
            // so the same choice sequence repeats on each run.
            var rnd = new Random(28);
            // The 1000-step cap ends the loop if EndPhase is never reached; the first test then
            // fails on its phase check.
            for (int steps = 0; g.GamePhase != GamePhase.EndPhase && steps < 1000; steps++)
            {
                // Pending end turns are served first, one per pass, for the first listed player,
                // before any phase input.
                if (g.AwaitingEndTurnFromPlayers.Count > 0)
                {
                    GameLogicController.RequestEndTurn(g, g.AwaitingEndTurnFromPlayers[0], Mm);
                    continue;
                }
                // Only the first awaited player acts in a pass; the others act on later passes.
                var id = g.AwaitingInputFromPlayers[0];
                if (g.GamePhase == GamePhase.SetPricePhase)
                {
                    var c = IXSBaseAI.GetAllSetPricePhaseChoices(g, id);
                    GameLogicController.RequestSetPrice(g, id, Mm, c[rnd.Next(c.Count)]);
                }
                else if (g.GamePhase == GamePhase.PurchasingPhase)
                {
                    var c = IXSBaseAI.GetAllPurchasingPhaseChoices(g, id);
                    var pick = c[rnd.Next(c.Count)];
                    GameLogicController.RequestPurchase(g, id, Mm, pick.Key, pick.Value);
                }
                else
                {
                    // Construction choices are computed for the player's TilesToPlace, and each
                    // one carries a tile id, a position and an orientation.
                    var c = IXSBaseAI.GetAllConstructionPhaseChoices(g, id, g.Players[id].TilesToPlace);
                    var pick = c[rnd.Next(c.Count)];
                    GameLogicController.RequestPlaceTile(g, id, Mm, pick.TileId, pick.XPos, pick.YPos, pick.Orientation);
                }
            }
        }
    }

    public class FullGameTests : IClassFixture<PlayedGame>
    {
        readonly PlayedGame played;

        public FullGameTests(PlayedGame played) { this.played = played; }

        [Fact]
        public void AGameByRequestsEndsWithEndScoringAndVictoryInScoreOrder()
        {
            var g = played.Game;
            // A tuple comparison checks the end phase, the ended flag and a round index of 6 in
            // one assertion.
            Assert.Equal((GamePhase.EndPhase, true, 6), (g.GamePhase, g.MetaGameInfos.GameEnded, g.CurrentRoundIndex));
            Assert.Contains(g.Players.Values, p => p.RoundScoringActions.Count > 0);

            // End scoring: each scroll pays per set of its object, double when its tile's centre
            // region is closed; then every 5 gold is a point.
            foreach (var p in g.Players.Values)
            {
                // RegionIds[4] is the tile's centre region, and a scroll's payout doubles only
                // when that region has no open edges.
                float scrolls = p.RoundScoringActions.Cast<EarnScorePerRessourcesAction>().Sum(s =>
                    p.LandscapeObjects[(int)s.RessourceType] / s.RequiredRessourceAmount * s.GainedScore
                    * (p.Regions[g.LandscapeTiles[s.FieldId].RegionIds[4]].OpenEdges == 0 ? 2 : 1));
                // The expected score is the last round's recorded score plus the scroll points
                // plus Gold / 5. Gold is an int, so 12 gold gives 2 points.
                Assert.Equal(g.RoundStats.Last().PlayerScores[p.Id] + scrolls + p.Gold / 5, p.Score);
            }

            // The tiebreak adds whole fives of gold scaled by 0.001. For example, 12 gold gives 12
            // / 5 * 5 = 10, which adds 0.01, so equal scores rank by gold.
            float Rank(Guid id) => g.Players[id].Score + g.Players[id].Gold / 5 * 5 * 0.001f;
            var victory = played.Mm.Victory;
            // Sorting both sides checks that each seat appears in Victory exactly once, whatever
            // the order.
            Assert.Equal(g.PlayerGuidsSorted.OrderBy(id => id), victory.OrderBy(id => id));
            // The victory order must not rise in Rank from first to last.
            Assert.Equal(victory.Select(Rank).OrderByDescending(s => s), victory.Select(Rank));
            Assert.Equal(victory[0], g.MetaGameInfos.WinnerId);
            Assert.True(g.MetaGameInfos.PlayerIdRankDictionary[victory[0]] >= g.MetaGameInfos.PlayerIdRankDictionary[victory[1]]);
        }

        [Fact]
        public void StatisticsOfTheGameCombineWithEachOtherAndWithAStoredCopy()
        {
            var g = played.Game;
            var a = g.Players[g.PlayerGuidsSorted[0]].Stats;
            var b = g.Players[g.PlayerGuidsSorted[1]].Stats;
            Assert.Equal(4, a.GamesWithTiles.Sum());
            Assert.True(a.TilesPlaced > 0 && b.TilesPlaced > 0);

            // Counts add up, the largest area is the larger record.
            var both = (Statistics)a.Combine(a, b);
            // Zip pairs the per-index counts, so the combined array is their element-wise sum.
            Assert.Equal(a.GamesWithTiles.Zip(b.GamesWithTiles, (x, y) => x + y), both.GamesWithTiles);
            Assert.Equal((a.TilesPlaced + b.TilesPlaced, a.BoughtTiles + b.BoughtTiles, a.GoldEarned + b.GoldEarned), (both.TilesPlaced, both.BoughtTiles, both.GoldEarned));
            Assert.Equal(Math.Max(a.LargestAreaBuilt, b.LargestAreaBuilt), both.LargestAreaBuilt);

            // A copy keeps only the match and rating counters, so it adds nothing else; the newer
            // (second) one's current rating is the current one.
            var stored = new Statistics(b) { PlayedMatches = 3, CurrentELOScore = 1210, HighestELOScore = 1300 };
            // The copy is the second, newer argument, so its CurrentELOScore of 1210 becomes the
            // current rating, while HighestELOScore takes the larger of the two.
            var total = (Statistics)stored.Combine(a, stored);
            Assert.Equal(a.GamesWithTiles, total.GamesWithTiles);
            Assert.Equal((3 + a.PlayedMatches, a.TilesPlaced), (total.PlayedMatches, total.TilesPlaced));
            Assert.Equal((1210, Math.Max(a.HighestELOScore, 1300)), (total.CurrentELOScore, total.HighestELOScore));
        }
    }
}
