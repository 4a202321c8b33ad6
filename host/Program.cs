using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.IXS.Model;
using garvoVo.Server;
using UnityEngine;
using UnityEngine.UI;

namespace IXS.Host
{
    /// <summary>
    /// Starts a local game as the menu's start button does, steps frames until the game-over screen
    /// shows (or the frame limit), and prints what the screen shows: each visible text when it
    /// appears or changes, then the standings on the game-over screen; then it presses Quit.
    /// Options: --seats 2..5 (3), --ai kinds of seats 1, 2, ... (easy, hard or random; seats past
    /// the list are played here, and this host gives them no input), --seed n (1), --frames n (20000),
    /// --continue [game id] (reopens that saved game, or the latest save, instead of a new one),
    /// --server (the game is held by the game's server, made here, whose AI plays the seats given
    /// an AI; the menu opens it), --replay [game id] (the menu replays a finished game: with
    /// --server, once the game is over and quit, this one or the given one from the server's
    /// archive; else, instead of a new game, that game's save or the latest save), --tutorial (presses
    /// the menu's tutorial instead: seat 1 is played here and clicks through its steps as its player
    /// would, until the menu is back).
    /// </summary>
    public static class Program
    {
        private const float Dt = 0.1f;
        private static readonly string[] Names = { "Ailsa", "Brodie", "Callum", "Dougal", "Eilidh" };

        public static int Main(string[] args)
        {
            int seats = 3, seed = 1, frames = 20000;
            Guid continued = Guid.Empty, replayed = Guid.Empty;
            IXSGameServer server = null;
            bool replaying = false, tutorial = false;
            string[] ai = { "easy", "random", "easy", "random", "easy" };
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : string.Empty;
                switch (args[i])
                {
                    case "--seats": seats = int.Parse(value); break;
                    case "--ai": ai = value.Split(','); break;
                    case "--seed": seed = int.Parse(value); break;
                    case "--frames": frames = int.Parse(value); break;
                    case "--continue":
                        if (!Guid.TryParse(value, out continued))
                        {
                            continued = Latest();
                            i--;
                        }
                        if (Unsaved(continued, "continue")) return 1;
                        break;
                    case "--server":
                        server = new IXSGameServer();
                        i--;
                        break;
                    case "--replay":
                        replaying = true;
                        if (!Guid.TryParse(value, out replayed)) i--;
                        break;
                    case "--tutorial": tutorial = true; i--; break;
                    default:
                        Console.Error.WriteLine("usage: host [--seats 2..5] [--ai easy,random,...] [--seed n] [--frames n] [--continue [game id]] [--server] [--replay [game id]] [--tutorial]");
                        return 2;
                }
            }
            if (replaying && server == null && Unsaved(replayed = replayed == Guid.Empty ? Latest() : replayed, "replay")) return 1;
            var names = Names.Take(seats).ToList();
            var kinds = Enumerable.Range(0, seats).Select(i => i < ai.Length && !(tutorial && i == 0) ? ai[i] : null).ToList();
            var scene = new Scene(names);
            var ais = Scene.AddAIs(kinds);
            var menu = (MenuManager)MenuManager.Instance;
            Guid served = Guid.Empty;
            var here = new List<Guid>();
            if (server != null)
            {
                garvoVoSignalRHubRunner.Server = server.Answer;
                var pairs = names.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
                var gd = new CustomGameDescription
                {
                    GameId = Guid.NewGuid(), GameType = GameType.MultiplayerAsynchrounous, TurnTimeInMinutes = 30, SortedPlayerNamePairs = pairs,
                    AdditionalGameData = new IXSAdditionalData { RandomSeed = seed }
                };
                served = server.CreateGame(gd, null, pairs.Where((pair, i) => ais[i] != null).Select(pair => pair.Id).ToList());
                here = pairs.Where((pair, i) => ais[i] == null).Select(pair => pair.Id).ToList();
            }
            scene.StartButton.onClick.AddListener(() =>
            {
                if (tutorial) menu.StartTutorial(names, ais, seed);
                else if (server != null) menu.OpenServerGame(served, here);
                else if (replaying) menu.ReplayGame(replayed);
                else if (continued == Guid.Empty) menu.StartLocalGame(names, ais, seed, null);
                else menu.ContinueLocalGame(continued, ais);
            });
            Console.WriteLine(tutorial ? "IXS tutorial, seed " + seed + ":" : server != null ? "IXS game " + served + " held by the server, seed " + seed + ":" : replaying ? "IXS replay of a saved game:"
                : continued == Guid.Empty ? "IXS local game, seed " + seed + ":" : "IXS local game " + continued + ", continued from its save:");
            for (int i = 0; i < seats; i++)
            {
                Console.WriteLine("  seat " + (i + 1) + "  " + names[i] + "  " + (ais[i] == null ? "played here" : server != null ? "the server's AI" : kinds[i] + " AI"));
            }

            int frame = Play(scene, frames, tutorial);
            int result = tutorial ? 0 : Report(scene, names, frame);
            List<string> Standings() => scene.Ranks.Zip(scene.Scores, (rank, score) => rank.text + " " + score.text).ToList();
            var standings = Standings();
            if (result != 0 || (result = Quit(tutorial)) != 0 || server == null || !replaying)
            {
                return result;
            }
            // The player has quit keeping the game's replay (the game-over screen's toggle is on);
            // the menu replays it, or the given game, from the server's archive.
            Console.WriteLine("Replay of game " + (replayed == Guid.Empty ? served : replayed) + " from the server's archive:");
            scene.StartButton.onClick.RemoveAllListeners();
            scene.StartButton.onClick.AddListener(() => menu.ReplayGame(replayed == Guid.Empty ? served : replayed));
            result = Report(scene, names, Play(scene, frames, false));
            bool same = standings.SequenceEqual(Standings());
            Console.WriteLine(same ? "The replay ends with the standings of the game it replays." : "The replay ends with other standings.");
            return result != 0 ? result : !same ? 1 : Quit(false);
        }

        /// <summary>
        /// Presses the menu's start button on the second frame and steps until the game-over screen
        /// shows (a tutorial: until it has ended) or the frame limit, printing each visible text when
        /// it appears or changes; returns the frame reached.
        /// </summary>
        private static int Play(Scene scene, int frames, bool tutorial)
        {
            var shown = new Dictionary<string, string>();
            int frame = 0;
            while ((tutorial ? frame < 2 || MainGameScreenManager.Instance.InTutorial : scene.GameOver.alpha < 1f) && frame < frames)
            {
                if (++frame == 2)
                {
                    scene.StartButton.onClick.Invoke();
                }
                else if (tutorial && frame % 20 == 0)
                {
                    Tutor();
                }
                Engine.Step(Dt);
                while (MessageManager.Instance.AIThinking)
                {
                    Thread.Sleep(1);
                }
                var visible = Visible();
                foreach (var text in visible.Where(t => !shown.TryGetValue(t.Key, out var before) || before != t.Value))
                {
                    Console.WriteLine($"{frame * Dt,8:0.0}s  {text.Key}: {text.Value}");
                }
                shown = visible;
            }
            return frame;
        }

        /// <summary>
        /// Does what the tutorial's step asks once its box is in, as its player would after reading
        /// it: at step 6 clicks another seat's entry, at step 7 their own, at step 13 End Turn, and
        /// the box at the others.
        /// </summary>
        private static void Tutor()
        {
            var box = TutorialScreenManager.Instance;
            int step = MainGameScreenManager.Instance.TutorialStep;
            var seat = GameHolder.Instance.GetCurrentGameData().Data.PlayerGuidsSorted[step == 6 ? 1 : 0];
            var button = step == 6 || step == 7 ? TurnOrderController.Instance.GetPlayerInfo(seat).GetComponent<Button>()
                : step == 13 ? EndTurnButton.Instance.GetComponent<Button>() : box.GetComponent<Button>();
            if (box.GetComponent<CanvasGroup>().alpha >= 1f && button.interactable)
            {
                button.onClick.Invoke();
            }
        }

        /// <summary>
        /// Presses Quit on the game-over screen as its player would (after a tutorial, the menu is
        /// already on its way back), steps until the menu is back and prints the menu's texts; fails
        /// if the menu does not show or a script threw.
        /// </summary>
        private static int Quit(bool tutorial)
        {
            if (!tutorial)
            {
                GameOverScreen.Instance.QuitButton.onClick.Invoke();
            }
            for (int i = 0; i < 10; i++)
            {
                Engine.Step(Dt);
            }
            var menu = Visible().Where(t => t.Key.StartsWith("Menu/")).Select(t => t.Key + ": " + t.Value).ToList();
            Console.WriteLine((tutorial ? "Tutorial: " : "Quit: ") + (menu.Count > 0 ? "back in the menu, which shows " + string.Join(", ", menu) : "the menu does not show")
                + "; exceptions in the scripts: " + Engine.Exceptions.Count);
            return menu.Count > 0 && Engine.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>Whether the game has no save on this device; if so, says that it can't be done.</summary>
        private static bool Unsaved(Guid gameId, string what)
        {
            if (File.Exists(MessageManager.SavePath(gameId))) return false;
            Console.Error.WriteLine("No saved game " + (gameId == Guid.Empty ? "on this device" : gameId.ToString()) + " to " + what + ".");
            return true;
        }

        /// <summary>The id of the game saved last on this device, or none.</summary>
        private static Guid Latest()
        {
            var folder = new DirectoryInfo(Application.persistentDataPath + "/games");
            var saves = folder.Exists ? folder.GetFiles("*.gam") : new FileInfo[0];
            return saves.Length == 0 ? Guid.Empty : Guid.Parse(Path.GetFileNameWithoutExtension(saves.OrderBy(f => f.LastWriteTimeUtc).Last().Name));
        }

        /// <summary>
        /// The texts on screen by their object's path: active and enabled, not empty, not faded out
        /// by a CanvasGroup, and inside the screen.
        /// </summary>
        private static Dictionary<string, string> Visible()
        {
            var visible = new Dictionary<string, string>();
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                var position = text.transform.position;
                if (!text.enabled || text.text.Length == 0 || Math.Abs(position.x) > Scene.Width / 2 || Math.Abs(position.y) > Scene.Height / 2)
                {
                    continue;
                }
                string path = null;
                bool faded = false;
                for (var t = text.transform; t.parent != null; t = t.parent)
                {
                    var group = t.GetComponent<CanvasGroup>();
                    faded |= group != null && group.alpha < 0.01f;
                    path = Name(t) + (path == null ? string.Empty : "/" + path);
                }
                if (!faded && path != null)
                {
                    visible[path] = text.text;
                }
            }
            return visible;
        }

        /// <summary>The object's name, numbered among siblings of the same name.</summary>
        private static string Name(Transform t)
        {
            var same = t.parent.Cast<Transform>().Where(s => s.name == t.name).ToList();
            return same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
        }

        /// <summary>
        /// Prints the standings that the game-over screen shows and checks them and the players'
        /// entries against the game's final scores; fails on a mismatch, a missing game-over screen
        /// or an exception thrown in the scripts.
        /// </summary>
        private static int Report(Scene scene, List<string> names, int frame)
        {
            bool ok = scene.GameOver.alpha >= 1f;
            if (!ok)
            {
                Console.WriteLine($"No game-over screen within {frame} frames.");
            }
            else
            {
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                Console.WriteLine($"Game over at {frame * Dt:0.0}s (frame {frame}); the standings on the screen:");
                foreach (int j in Enumerable.Range(0, names.Count).OrderBy(j => int.Parse(scene.Ranks[j].text)).ThenBy(j => j))
                {
                    Console.WriteLine($"  {scene.Ranks[j].text}  {names[j],-8} {scene.Scores[j].text,4}{(scene.Crowns[j].activeSelf ? "  crown" : string.Empty)}");
                }
                var scores = game.PlayerGuidsSorted.Select(id => game.Players[id].Score + string.Empty).ToList();
                var entries = game.PlayerGuidsSorted.Select(id => TurnOrderController.Instance.GetPlayerInfo(id).GetScoreTarget().GetComponent<Text>().text).ToList();
                ok = scores.SequenceEqual(names.Select((name, j) => scene.Scores[j].text)) && scores.SequenceEqual(entries);
                Console.WriteLine("The game's final scores: " + string.Join(", ", names.Select((name, j) => name + " " + scores[j]))
                    + (ok ? "; the standings and the players' entries show them." : "; the screen shows others."));
            }
            Console.WriteLine("Exceptions in the scripts: " + Engine.Exceptions.Count);
            foreach (var exception in Engine.Exceptions)
            {
                Console.WriteLine("  " + exception.GetType().Name + ": " + exception.Message);
            }
            return ok && Engine.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
