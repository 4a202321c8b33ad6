/*
 * Checks three ways a game comes back on the client scene: a local game stopped partway and
 * continued from its id through the menu, a finished game replayed by id, and a Game object shown
 * again through DisplayReloadGameCommand. Play builds a fresh Scene and starts or continues a game
 * with the same seats and AIs. It then steps until the game-over alpha reaches 1 or the frame
 * limit, and returns the holder's current game. Scores reads what the current scene shows, so runs
 * are compared by what was displayed, and Step waits out the AI after each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model;
using IXS.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace IXS.Tests
{
    /// <summary>
    /// A local game reopened from its save (DisplayReloadGameV2Command, the menu's continue), a
    /// finished game's stream watched as a replay, and a game object shown again (the older reload).
    /// </summary>
    [Collection("Client")]
    public class ReloadTests
    {
        /// <summary>
        /// Seat names for every scene; their count also bounds the seat loops and the rows Scores
        /// reads.
        /// </summary>
        private static readonly List<string> Names = new List<string> { "Ailsa", "Brodie", "Callum" };
        /// <summary>
        /// Replaced by Play and by the tests, so Scores must run before the next new Scene.
        /// </summary>
        private Scene scene;

        [Fact]
        public void AGameStoppedPartWayReopensFromItsSaveAndEndsAsAnUninterruptedOne()
        {
            var whole = Play(Guid.Empty, 3000);
            var wholeScores = Scores();
            // The random seat draws from the game's generator: the reopened game must deal and
            // decide as the uninterrupted one did.
            var stopped = Play(Guid.Empty, 600);
            // 600 frames must leave the game unfinished and in rounds 1 to 5, so the continue
            // really resumes mid-game.
            Assert.False(stopped.MetaGameInfos.GameEnded);
            Assert.InRange(stopped.CurrentRoundIndex, 1, 5);

            // A 10-frame continue must already show the round the save stopped at.
            Play(stopped.Id, 10);
            Assert.Equal(stopped.CurrentRoundIndex, ScoringController.Instance.GetRound());
            var reopened = Play(stopped.Id, 3000);
            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1f, scene.GameOver.alpha);
            Assert.Equal(stopped.Id, reopened.Id);
            // The same shown standings, then per seat the same name, score, gold and board as the
            // uninterrupted run.
            Assert.Equal(wholeScores, Scores());
            for (int seat = 0; seat < Names.Count; seat++)
            {
                Player once = whole.Players[whole.PlayerGuidsSorted[seat]], again = reopened.Players[reopened.PlayerGuidsSorted[seat]];
                Assert.Equal(once.Name, again.Name);
                Assert.Equal(once.Score, again.Score);
                Assert.Equal(once.Gold, again.Gold);
                Assert.Equal(once.Tiles, again.Tiles);
            }
        }

        [Fact]
        public void AFinishedGamesStreamReplaysOnScreenToTheSameStandings()
        {
            var finished = Play(Guid.Empty, 3000);
            var standings = Scores();
            // A fresh scene, so the loop waits for the replay's own game-over screen and Scores
            // reads it.
            scene = new Scene(Names);
            ((MenuManager)MenuManager.Instance).ReplayGame(finished.Id);
            for (int frame = 0; frame < 3000 && scene.GameOver.alpha < 1f; frame++)
            {
                Step();
            }

            var replay = GameHolder.Instance.GetCurrentGameData().Data;
            Assert.Empty(Engine.Exceptions);
            Assert.Equal(GameType.Replay, replay.MetaGameInfos.GameType);
            Assert.Equal(1f, scene.GameOver.alpha);
            Assert.Equal(standings, Scores());
            Assert.Equal(finished.PlayerGuidsSorted.Select(id => finished.Players[id].Score), replay.PlayerGuidsSorted.Select(id => replay.Players[id].Score));
        }

        [Fact]
        public void AGameObjectReloadsAsTheCurrentGameOnTheScreen()
        {
            var game = Play(Guid.Empty, 300);
            scene = new Scene(Names);
            // The command is only queued; the 20 frames let the message manager run it before the
            // asserts.
            MessageManager.Instance.Enqueue(new DisplayReloadGameCommand(game, true));
            for (int frame = 0; frame < 20; frame++)
            {
                Step();
            }

            Assert.Empty(Engine.Exceptions);
            var current = GameHolder.Instance.GetCurrentGameData();
            // The same reference, not an equal copy.
            Assert.Same(game, current.Data);
            Assert.True(current.IsLocal);
            foreach (var id in game.PlayerGuidsSorted)
            {
                var entry = TurnOrderController.Instance.GetPlayerInfo(id);
                Assert.Equal(game.Players[id].Gold + "", entry.GetCoinTarget().GetComponent<Text>().text);
                Assert.Equal(game.Players[id].Score + "", entry.GetScoreTarget().GetComponent<Text>().text);
            }
        }

        /// <summary>
        /// Starts a local game (seed 7), or reopens the saved one, from the menu on a fresh scene and
        /// steps until the game-over screen shows or the frame limit.
        /// </summary>
        private Game Play(Guid continued, int frames)
        {
            scene = new Scene(Names);
            var ais = Scene.AddAIs(new[] { "easy", "random", "easy" });
            var menu = (MenuManager)MenuManager.Instance;
            if (continued == Guid.Empty)
            {
                menu.StartLocalGame(Names, ais, 7, null);
            }
            else
            {
                menu.ContinueLocalGame(continued, ais);
            }
            // Ends early once game over shows; otherwise it returns the game as the frame limit
            // left it, which the stopped-game run relies on.
            for (int frame = 0; frame < frames && scene.GameOver.alpha < 1f; frame++)
            {
                Step();
            }
            return GameHolder.Instance.GetCurrentGameData().Data;
        }

        /// <summary>The ranks and scores the game-over screen shows, seat by seat.</summary>
        private List<string> Scores()
        {
            return Names.Select((name, seat) => scene.Ranks[seat].text + " " + scene.Scores[seat].text).ToList();
        }

        private static void Step()
        {
            Engine.Step(0.1f);
            // Waiting here means the next step or assert sees each AI move finished.
            while (MessageManager.Instance.AIThinking)
            {
                Thread.Sleep(1);
            }
        }
    }
}
