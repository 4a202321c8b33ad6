using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garvoVo.Logic.IXS.Model;
using IXS.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;
using Xunit.Abstractions;

namespace IXS.Tests
{
    [Collection("Client")]
    public class HumanSeatTests
    {
        private readonly ITestOutputHelper output;
        public HumanSeatTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Explore()
        {
            var names = new List<string> { "Ailsa", "Brodie" };
            var scene = new Scene(names);
            var ais = Scene.AddAIs(new[] { null, "easy" });
            scene.StartButton.onClick.AddListener(() => ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null));
            scene.StartButton.onClick.Invoke();
            Step();
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            var me = game.Players[game.PlayerGuidsSorted[0]];
            Until(() => EndTurnButton.Instance.Active);
            Dump(game, "pricing open");
            Click("up 1"); Click("discard 2");
            output.WriteLine("prices text " + Object.FindObjectsOfType<Text>().Single(t => t.name == "pricesText").text);
            EndTurnButton.Instance.EndTurn();
            Until(() => game.GamePhase == GamePhase.PurchasingPhase && game.AwaitingInputFromPlayers.Contains(me.Id) && EndTurnButton.Instance.Active);
            Step(10);
            Dump(game, "purchase open");
            var shopTiles = Object.FindObjectsOfType<TileDragController>().Where(t => t.gameObject.activeInHierarchy && t.PlayerID != me.Id && t.transform.parent != null && t.transform.parent.parent != null && t.transform.parent.parent.GetComponent<TilePurchaseController>() != null).ToList();
            foreach (var t in shopTiles) output.WriteLine($"shop tile {t.TileID} of {game.Players[t.PlayerID].Name} dir {t.DragTriggerDir}");
            var buy = shopTiles.First(t => t.DragTriggerDir == DragTriggerDir.Any);
            DragTo(buy, () => Object.FindObjectOfType<TileShopDropController>());
            Step(5);
            EndTurnButton.Instance.EndTurn();
            Until(() => game.GamePhase == GamePhase.ConstructionPhase && game.AwaitingInputFromPlayers.Contains(me.Id));
            Step(10);
            Dump(game, "construction");
            while (me.TilesToPlace.Count > 0)
            {
                var hand = Object.FindObjectsOfType<TileDragController>().Where(t => t.transform.parent != null && t.transform.parent.name.StartsWith("slot") && t.transform.parent.parent.name == "Hand" && t.gameObject.activeInHierarchy).ToList();
                output.WriteLine("hand " + string.Join(",", hand.Select(h => h.TileID + ":" + h.DragTriggerDir)));
                var tile = hand.First();
                DragTo(tile, () => Object.FindObjectsOfType<TileDropController>().First(s => s.legalOrientations != null && s.legalOrientations.Count > 0));
                Step(1);
                tile.GetComponent<Button>().onClick.Invoke();
                output.WriteLine($"placed {tile.TileID} orientation {tile.GetOrientation()} active {EndTurnButton.Instance.Active}");
                EndTurnButton.Instance.EndTurn();
                Step(20);
                Dump(game, "after confirm");
                if (Engine.Exceptions.Count > 0) break;
            }
            Until(() => game.CurrentRoundIndex == 1 && game.GamePhase == GamePhase.SetPricePhase && EndTurnButton.Instance.Active);
            Dump(game, "round 2");
        }

        [Fact]
        public void ExploreHotSeat()
        {
            var names = new List<string> { "Ailsa", "Brodie" };
            var scene = new Scene(names);
            var ais = Scene.AddAIs(new string[] { null, null });
            scene.StartButton.onClick.AddListener(() => ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null));
            scene.StartButton.onClick.Invoke();
            Step();
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            for (int turn = 0; turn < 12 && game.CurrentRoundIndex == 0; turn++)
            {
                Until(() => EndTurnButton.Instance.Active || game.GamePhase == GamePhase.ConstructionPhase && game.AwaitingInputFromPlayers.Contains(MainGameScreenManager.Instance.ActiveLocalPlayer));
                Step(10);
                var me = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
                Dump(game, "turn of " + me.Name + " map " + Object.FindObjectsOfType<Text>().Single(t => t.name == "title" && t.transform.parent.name == "Map").text);
                if (game.GamePhase == GamePhase.SetPricePhase) { Click("up 1"); EndTurnButton.Instance.EndTurn(); }
                else if (game.GamePhase == GamePhase.PurchasingPhase)
                {
                    var shopTiles = Object.FindObjectsOfType<TileDragController>().Where(t => t.gameObject.activeInHierarchy && t.transform.parent != null && t.transform.parent.parent != null && t.transform.parent.parent.GetComponent<TilePurchaseController>() != null).ToList();
                    foreach (var t in shopTiles) output.WriteLine($"shop tile {t.TileID} of {t.transform.parent.parent.parent.name} dir {t.DragTriggerDir} alpha {t.transform.parent.parent.parent.GetComponent<CanvasGroup>().alpha}");
                    var buy = shopTiles.FirstOrDefault(t => t.DragTriggerDir == DragTriggerDir.Any && t.transform.parent.parent.parent.GetComponent<CanvasGroup>().alpha > 0.9f);
                    if (buy != null) { DragTo(buy, () => Object.FindObjectOfType<TileShopDropController>()); Step(5); }
                    EndTurnButton.Instance.EndTurn();
                }
                else
                {
                    var hand = Object.FindObjectsOfType<TileDragController>().Where(t => t.transform.parent != null && t.transform.parent.name.StartsWith("slot") && t.transform.parent.parent.name == "Hand" && t.gameObject.activeInHierarchy).ToList();
                    output.WriteLine("hand " + string.Join(",", hand.Select(h => h.TileID + ":" + h.DragTriggerDir + ":" + h.PlayerID.Equals(me.Id))));
                    var tile = hand.First();
                    DragTo(tile, () => Object.FindObjectsOfType<TileDropController>().First(s => s.legalOrientations != null && s.legalOrientations.Count > 0));
                    Step(1);
                    EndTurnButton.Instance.EndTurn();
                }
                Step(20);
                if (Engine.Exceptions.Count > 0) break;
            }
            Dump(game, "end");
        }

        [Fact]
        public void ExploreDiscard()
        {
            var mm = new Recorder();
            var g = Recorder.NewGame(2, 24, mm, new List<int> { 6, 0, 1, 2 });
            Guid a = Boards.Seat(g, 0), b = Boards.Seat(g, 1);
            Boards.ToConstruction(g, mm, Boards.Tiles(Boards.Closed), Boards.Tiles(Boards.Scroll));
            Boards.Place(g, mm, a, Boards.Closed);
            Boards.Place(g, mm, b, Boards.Scroll);
            garvoVo.Logic.IXS.Controller.GameLogicController.RequestEndTurn(g, a, mm);
            garvoVo.Logic.IXS.Controller.GameLogicController.RequestEndTurn(g, b, mm);
            Boards.ToConstruction(g, mm, new[] { Boards.Pasture }, new[] { Boards.Pasture2 });
            var scene = new Scene(new List<string> { "P0", "P1" });
            GameHolder.Instance.Games[g.Id] = new GameData<Game, Player, Statistics> { Data = g, IsLocal = true, AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid> { a, b } };
            GameHolder.Instance.SetCurrentGame(g.Id);
            MainGameScreenManager.Instance.UpdateHUDInfos();
            MainGameScreenManager.Instance.SetActiveLocalPlayer(a, true, "");
            MessageManager.Instance.InteractionConstructionPhase(a, new List<int>(g.Players[a].TilesToPlace), false);
            Step(10);
            Dump(g, "before");
            EndTurnButton.Instance.EndTurn();
            Step(10);
            Dump(g, "after");
            EndTurnButton.Instance.EndTurn();
            Step(30);
            Dump(g, "after b");
            output.WriteLine("unplaced has pasture " + g.UnplacedTiles.Contains(Boards.Pasture) + g.UnplacedTiles.Contains(Boards.Pasture2));
        }

        private void Dump(Game game, string what)
        {
            output.WriteLine($"--- {what}: phase {game.GamePhase} round {game.CurrentRoundIndex} active {EndTurnButton.Instance.Active} awaiting {string.Join(",", game.AwaitingInputFromPlayers.Select(id => game.Players[id].Name))}");
            foreach (var p in game.Players.Values) output.WriteLine($"  {p.Name} gold {p.Gold} avail {string.Join(",", p.AvailableTiles)} prices {string.Join(",", p.TilePrices)} toplace {string.Join(",", p.TilesToPlace)} tiles {p.TileList.Count}");
            foreach (var e in Engine.Exceptions) output.WriteLine(e.ToString());
        }

        private void Until(Func<bool> condition)
        {
            for (int f = 0; f < 3000 && !condition(); f++) Step();
            if (!condition()) output.WriteLine("TIMEOUT");
        }

        private static void Click(string name) => Object.FindObjectsOfType<Button>().Single(b => b.name == name).onClick.Invoke();

        private static void DragTo(TileDragController tile, Func<Component> target)
        {
            var e = new PointerEventData();
            tile.OnBeginDrag(e);
            var to = target();
            e.position = new Vector2(to.transform.position.x, to.transform.position.y);
            tile.OnDrag(e);
            (to as IPointerEnterHandler)?.OnPointerEnter(e);
            tile.OnDrag(e);
            ((IDropHandler)to).OnDrop(e);
            tile.OnEndDrag(e);
        }

        private static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(0.1f);
                while (MessageManager.Instance.AIThinking) Thread.Sleep(1);
            }
        }
    }
}
