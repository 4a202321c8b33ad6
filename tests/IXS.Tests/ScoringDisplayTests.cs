/*
 * Plays a full three-seat local game on the client scene, then checks what the scoring put on
 * screen: each turn-order entry's coins and card board, the scoring history panel, the final
 * scores, the panel's hide and show, the avatar's small profile, the rate prompt and the quit
 * path. IXS_DATA_PATH points at a new temp folder for the run. The variable is restored and the
 * folder deleted in finally. CheckHistory matches the history panel to the game's RoundStats,
 * sorting columns by X and rows by Y to follow screen order. Text finds a label by the
 * slash-joined names below a component, and Step advances frames and waits out the AI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXS.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IXS.Tests
{
    [Collection("Client")]
    public class ScoringDisplayTests
    {
        [Fact]
        public void TheScoringReachesTheBoardsAndTheHistoryAndQuitGoesBackToTheMenu()
        {
            // A GUID suffix gives every run its own folder.
            string data = Path.Combine(Path.GetTempPath(), "ixs-test-" + Guid.NewGuid());
            // May be null; it is restored as it was in finally.
            string before = Environment.GetEnvironmentVariable("IXS_DATA_PATH");
            Environment.SetEnvironmentVariable("IXS_DATA_PATH", data);
            try
            {
                var names = new List<string> { "Ailsa", "Brodie", "Callum" };
                var scene = new Scene(names);
                var ais = Scene.AddAIs(new[] { "easy", "random", "easy" });
                ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null);
                // 4000 is only a limit; the loop stops as soon as game over shows, and the assert
                // below fails if it never did.
                for (int frame = 0; frame < 4000 && scene.GameOver.alpha < 1f; frame++)
                {
                    Step(1);
                }
                Assert.Equal(1f, scene.GameOver.alpha);
                var gameData = GameHolder.Instance.GetCurrentGameData();
                var game = gameData.Data;
                var order = game.PlayerGuidsSorted;
                int last = game.Rounds.Count - 1;

                // Each entry's board holds what the display commands scored for each card of the
                // last round, as the rules recorded it; the slots are right-aligned.
                var cards = game.Rounds[last];
                foreach (var id in order)
                {
                    var entry = TurnOrderController.Instance.GetPlayerInfo(id);
                    // Its gold took in each round's income: the rank badge's part and the bag's.
                    Assert.Equal(game.Players[id].Gold + "", entry.GetCoinTarget().GetComponent<Text>().text);
                    for (int i = 0; i < cards.Count; i++)
                    {
                        // There are four slots, right-aligned: with 3 cards, card i goes to slot 1
                        // + i, so slots 1, 2 and 3.
                        string slot = "board/card " + (4 - cards.Count + i) + "/";
                        // Titles are letters from the card index: 0 gives A, 2 gives C.
                        Assert.Equal(((char)('A' + cards[i])).ToString(), Text(entry, slot + "title"));
                        // Scores come from the last round's stats, keyed by card and then by
                        // player id.
                        Assert.Equal(game.RoundStats[last].ScoreStats[cards[i]].PlayerScores[id] + "", Text(entry, slot + "score"));
                    }
                }

                // The history: a column per round and the end column, from the game's RoundStats.
                CheckHistory(game);
                for (int i = 0; i < order.Count; i++)
                {
                    // scene.Scores is indexed in PlayerGuidsSorted order.
                    Assert.Equal(game.Players[order[i]].Score + "", scene.Scores[i].text);
                }

                // The panel's buttons hide it and show it again, rebuilt from the game.
                var panel = ScoringHistoryController.Instance.GetComponent<RectTransform>();
                ScoringHistoryController.Instance.Hide();
                Step(10);
                // After 10 frames the hidden panel sits at y 760, and the shown one is back at 0.
                Assert.Equal(760f, panel.anchoredPosition.y);
                ScoringHistoryController.Instance.Show(false);
                Step(10);
                Assert.Equal(0f, panel.anchoredPosition.y);
                CheckHistory(game);

                // A click on the second player's avatar opens the small profile.
                ScoringHistoryController.Instance.GetComponentsInChildren<RawImage>()[1].GetComponent<Button>().onClick.Invoke();
                Step(10);
                var profile = SmallProfileManager.Instance;
                Assert.Equal(1f, profile.GetComponent<CanvasGroup>().alpha);
                // Every seat is an AI here, so the single label carries the suffix.
                Assert.Equal(names[1] + " (AI)", profile.GetComponentsInChildren<Text>().Single().text);

                // The rate prompt shows until the player rates once, then at no later game over.
                var over = GameOverScreen.Instance;
                Assert.True(over.RateButton.gameObject.activeSelf);
                over.RateButton.onClick.Invoke();
                // A second game over for the same order; the prompt must stay hidden after the
                // rating click.
                over.GameOver(order.ToList());
                Step(10);
                Assert.False(over.RateButton.gameObject.activeSelf);

                // Quit removes the local game and its save, and the menu comes back.
                string save = Path.Combine(data, "games", game.Id + ".gam");
                Directory.CreateDirectory(Path.GetDirectoryName(save));
                // Only the file's existence matters, not its content.
                File.WriteAllText(save, "save");
                GameOverScreen.Instance.QuitButton.onClick.Invoke();
                Step(10);
                Assert.False(File.Exists(save));
                Assert.False(GameHolder.Instance.Games.ContainsKey(game.Id));
                // The menu is visible and the game-over screen hidden again.
                Assert.Equal(1f, MainGameScreenManager.Instance.MenuTweener.GetComponent<CanvasGroup>().alpha);
                Assert.Equal(0f, scene.GameOver.alpha);

                // With no save folder at all, Quit still goes back without a fault.
                Directory.Delete(Path.GetDirectoryName(save), true);
                // The game is put back so the second quit has something to remove; QuitClicked
                // removes it before any frame runs.
                GameHolder.Instance.Games[game.Id] = gameData;
                GameOverScreen.Instance.QuitClicked();
                Assert.False(GameHolder.Instance.Games.ContainsKey(game.Id));
                Step(10);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                // Runs even when an assert fails, so the variable is restored and the temp folder
                // removed either way.
                Environment.SetEnvironmentVariable("IXS_DATA_PATH", before);
                if (Directory.Exists(data))
                {
                    Directory.Delete(data, true);
                }
            }
        }

        private static void CheckHistory(garvoVo.Logic.IXS.Model.Game game)
        {
            var order = game.PlayerGuidsSorted;
            // Columns from left to right and rows from top to bottom, as the screen shows them.
            var columns = ScoringHistoryController.Instance.GetComponentsInChildren<RoundHistory>().OrderBy(X).ToArray();
            Assert.Equal(game.Rounds.Count, columns.Length);
            for (int j = 0; j < columns.Length; j++)
            {
                var stat = game.RoundStats[j];
                // Round labels count from 1.
                Assert.Equal(j + 1 + "", Text(columns[j], "roundIndex"));
                var rows = columns[j].GetComponentsInChildren<PlayerRoundHistory>().OrderBy(Y).ToArray();
                Assert.Equal(order.Count, rows.Length);
                for (int i = 0; i < order.Count; i++)
                {
                    Assert.Equal(stat.PlayerGolds[order[i]] + "", Text(rows[i], "goldValue"));
                    Assert.Equal(stat.PlayerScores[order[i]] + "", Text(rows[i], "scoreValue"));
                    // Card cells 1 to n must list, in ScoreStats order, each card's letter and
                    // this player's score, as in "A 3".
                    var shown = stat.ScoreStats.Select((card, k) => (char)('A' + card.Key) + " " + card.Value.PlayerScores[order[i]]);
                    Assert.Equal(shown, Enumerable.Range(1, stat.ScoreStats.Count).Select(k => Text(rows[i], "card " + k + "/title") + " " + Text(rows[i], "card " + k + "/score")));
                }
            }
            var end = ScoringHistoryController.Instance.GetComponentsInChildren<PlayerEndGameHistory>().OrderBy(Y).ToArray();
            Assert.Equal(order.Count, end.Length);
            for (int i = 0; i < order.Count; i++)
            {
                Assert.Equal(game.RoundStats.Last().TotalScrollScores[order[i]] + "", Text(end[i], "scrollValue"));
                // Gold scores in whole fives: 14 gold shows 2.
                Assert.Equal(game.Players[order[i]].Gold / 5 + "", Text(end[i], "goldScoreValue"));
            }
        }

        /// <summary>
        /// Sorts columns left to right by anchored x.
        /// </summary>
        private static float X(Component c) => c.GetComponent<RectTransform>().anchoredPosition.x;

        /// <summary>
        /// Anchored y grows upward, so negating it sorts rows top to bottom.
        /// </summary>
        private static float Y(Component c) => -c.GetComponent<RectTransform>().anchoredPosition.y;

        private static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(0.1f);
                // No frame ends with an AI still thinking, so the asserts see a settled state.
                while (MessageManager.Instance.AIThinking)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>The text at the path of object names under the component's object.</summary>
        private static string Text(Component root, string path)
        {
            // Single fails unless exactly one label matches; the path is built by walking parents
            // up to root, without root's own name, as in board/card 1/score.
            return root.GetComponentsInChildren<Text>().Single(t =>
            {
                string at = t.name;
                for (var p = t.transform.parent; p != root.transform; p = p.parent)
                {
                    at = p.name + "/" + at;
                }
                return at == path;
            }).text;
        }
    }
}
