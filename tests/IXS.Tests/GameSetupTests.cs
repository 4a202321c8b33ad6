/*
 * Starts a two-seat game with seed 1234 and checks that it opens in pricing with every seat
 * awaited and each seat prompted through the Recorder. Each seat holds three distinct tiles that
 * are no longer in the unplaced pile. A second game from the same seed deals the same tiles and
 * the same scoring order.
 */
using System.Linq;
using garvoVo.Logic.IXS.Model;
using Xunit;

namespace IXS.Tests
{
    public class GameSetupTests
    {
        [Fact]
        public void NewGameDealsThreeTilesToEachAwaitedPlayerAndRepeatsForTheSameSeed()
        {
            var mm = new Recorder();
            var game = Recorder.NewGame(2, 1234, mm);

            Assert.Equal(GamePhase.SetPricePhase, game.GamePhase);
            Assert.Equal(game.PlayerGuidsSorted.OrderBy(g => g), game.AwaitingInputFromPlayers.OrderBy(g => g));
            foreach (var id in game.PlayerGuidsSorted)
            {
                Assert.Equal(3, game.Players[id].AvailableTiles.Distinct().Count());
                Assert.Contains("price " + id, mm.Calls);
                Assert.All(game.Players[id].AvailableTiles, t => Assert.DoesNotContain(t, game.UnplacedTiles));
            }

            // Seat Guids are new in every game, so the comparison goes by sorted seat position
            // rather than by id.
            var again = Recorder.NewGame(2, 1234, new Recorder());
            Assert.Equal(game.PlayerGuidsSorted.Select(id => game.Players[id].AvailableTiles),
                again.PlayerGuidsSorted.Select(id => again.Players[id].AvailableTiles));
            Assert.Equal(game.RoundScorings.Select(r => r.Id), again.RoundScorings.Select(r => r.Id));
        }
    }
}
