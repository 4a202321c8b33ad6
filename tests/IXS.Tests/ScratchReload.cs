using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvoVo.Logic.IXS.Model;
using IXS.Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace IXS.Tests
{
    [Collection("Client")]
    public class ScratchReload
    {
        private readonly ITestOutputHelper output;
        public ScratchReload(ITestOutputHelper output) { this.output = output; }

        [Theory]
        [InlineData("easy,easy,easy")]
                public void Scratch(string k)
        {
            var names = new List<string> { "Ailsa", "Brodie", "Callum" };
            var kinds = k.Split(',');
            new Scene(names);
            var ais = Scene.AddAIs(kinds);
            ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null); Step();
            var full = GameHolder.Instance.GetCurrentGameData().Data;
            for (int f = 0; f < 3000 && !full.MetaGameInfos.GameEnded; f++) Step();
            var expect = string.Join(",", full.PlayerGuidsSorted.Select(id => full.Players[id].Score));
            output.WriteLine(k + " full: " + expect);
            foreach (int stop in new[] { 100, 550, 1000 })
            {
                new Scene(names);
                ais = Scene.AddAIs(kinds);
                ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null); Step();
                var live = GameHolder.Instance.GetCurrentGameData().Data;
                for (int f = 0; f < stop; f++) Step();
                string at = $"r{live.CurrentRoundIndex} {live.GamePhase} aw{live.AwaitingInputFromPlayers.Count} et{live.AwaitingEndTurnFromPlayers.Count}";
                new Scene(names);
                ais = Scene.AddAIs(kinds);
                ((MenuManager)MenuManager.Instance).ContinueLocalGame(live.Id, ais);
                Step();
                Step();
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                for (int f = 0; f < 3000 && !game.MetaGameInfos.GameEnded; f++) Step();
                var got = string.Join(",", game.PlayerGuidsSorted.Select(id => game.Players[id].Score));
                output.WriteLine($"stop {stop} at {at}: {got} {(got == expect ? "same" : "DIFF")} exc {Engine.Exceptions.Count} {Engine.Exceptions.FirstOrDefault()}");
            }
        }

        private static void Step()
        {
            Engine.Step(0.1f);
            while (MessageManager.Instance.AIThinking) Thread.Sleep(1);
        }
    }
}
