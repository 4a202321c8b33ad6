using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using IXS.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IXS.Tests
{
    /// <summary>
    /// The client's tests share the stand-in engine and the scripts' singletons, so they run one at
    /// a time.
    /// </summary>
    [CollectionDefinition("Client", DisableParallelization = true)]
    public class ClientCollection
    {
    }

    [Collection("Client")]
    public class ClientStartTests
    {
        [Fact]
        public void TheMenusStartPlaysTheFirstRoundOnScreen()
        {
            var names = new List<string> { "Ailsa", "Brodie", "Callum" };
            var scene = new Scene(names);
            // The AI plays the seats here through the first round; then the second round waits for
            // its players.
            AIHolder.Instance.AlwaysAI = true;
            var ais = Scene.AddAIs(new[] { "easy", "random", "easy" });
            scene.StartButton.onClick.AddListener(() => ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null));
            scene.StartButton.onClick.Invoke();
            Step();
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            for (int frame = 0; frame < 2000 && game.CurrentRoundIndex < 1; frame++)
            {
                Step();
            }
            AIHolder.Instance.AlwaysAI = false;
            for (int frame = 0; frame < 300; frame++)
            {
                Step();
            }

            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1, game.CurrentRoundIndex);
            Assert.Equal(GamePhase.SetPricePhase, game.GamePhase);
            Assert.Equal(game.PlayerOrder.OrderBy(id => id), game.AwaitingInputFromPlayers.OrderBy(id => id));
            foreach (var id in game.PlayerGuidsSorted)
            {
                // Each seat priced, decided its purchase and placed a tile in round 1.
                Assert.Contains(game.UndoActions, a => a is SetTileValuesAction && a.UndoPlayer == id);
                Assert.Contains(game.UndoActions, a => a is PurchasingPhaseAction && a.UndoPlayer == id);
                Assert.Contains(game.UndoActions, a => a is PlaceTileAction && a.UndoPlayer == id);
                // Its entry shows its gold and score.
                var entry = TurnOrderController.Instance.GetPlayerInfo(id);
                Assert.Equal(game.Players[id].Gold + "", entry.GetCoinTarget().GetComponent<Text>().text);
                Assert.Equal(game.Players[id].Score + "", entry.GetScoreTarget().GetComponent<Text>().text);
            }
            // The shown seat's pricing is open, and the strip shows the second round.
            var shown = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
            Assert.True(EndTurnButton.Instance.Active);
            Assert.Equal(shown.Name, Text("Commerce/nameText"));
            Assert.Equal("1 1 x", Text("Commerce/pricesText"));
            Assert.Equal("Round 2/6", Text("Scoring/round"));
        }

        private static void Step()
        {
            Engine.Step(0.1f);
            while (MessageManager.Instance.AIThinking)
            {
                Thread.Sleep(1);
            }
        }

        private static string Text(string path)
        {
            return Object.FindObjectsOfType<Text>().Single(t => t.transform.parent.name + "/" + t.name == path).text;
        }
    }
}
