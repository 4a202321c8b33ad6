using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Messages.Signals;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Server;
using IXS.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static IXS.Tests.Boards;
using Object = UnityEngine.Object;

namespace IXS.Tests
{
    /// <summary>
    /// Local human seats played through the client's UI as the engine's input drives it: a click
    /// invokes a button, a drag calls the drag and drop handlers with pointer events.
    /// </summary>
    [Collection("Client")]
    public class HumanSeatTests
    {
        private Game game;
        private Scene scene;

        [Fact]
        public void AHumanSeatPlaysARoundAgainstTheAIByClicksAndDrops()
        {
            Start(null, "easy");
            Player me = game.Players[game.PlayerGuidsSorted[0]], ai = game.Players[game.PlayerGuidsSorted[1]];

            // Pricing: the drafted tiles are in the hand; the prices stay within the gold.
            Until(() => EndTurnButton.Instance.Active);
            Assert.Equal(me.AvailableTiles, Hand().Select(t => t.TileID));
            for (int i = 0; i < 4; i++) Click("up 1");
            Assert.Equal($"{me.Gold - 1} 1 x", Text("Commerce/pricesText"));
            Click("discard 2");
            Click("down 1");
            Click("down 1");
            Assert.Equal("2 x 1", Text("Commerce/pricesText"));
            // The second click finds the button off: the turn ends once.
            Click("EndTurn");
            Click("EndTurn");
            Until(() => Decided<SetTileValuesAction>(me));
            Assert.Equal(new[] { 2, -1, 1 }, Decision<SetTileValuesAction>(me).Prices);

            // Purchasing: a tile beyond the gold is not offered; a click while a tile is held does
            // nothing; the dropped tile's price shows on the seat's entry, and the end turn buys it.
            Until(() => game.GamePhase == GamePhase.PurchasingPhase && game.AwaitingInputFromPlayers.Contains(me.Id) && EndTurnButton.Instance.Active);
            Step(10);
            var drop = Object.FindObjectOfType<TileShopDropController>();
            var dear = Offers().First(o => o.Price > me.Gold);
            DragTo(Tile(dear.Slot), () => drop);
            Assert.False(Tile(dear.Slot).inShopDrop);
            var buy = Offers().First(o => o.Price > 0 && o.Price <= me.Gold);
            int tile = buy.TileIndex, gold = me.Gold;
            // Its price shown again at once, the slot's promise resolves then.
            bool priced = false;
            buy.ShowPricing(buy.Price, true).Done(() => priced = true);
            Assert.True(priced);
            DragTo(Tile(buy.Slot), () => drop, () => Click("EndTurn"));
            Step(5);
            Assert.Contains(me.Id, game.AwaitingInputFromPlayers);
            Assert.Equal((gold - buy.Price).ToString(), TurnOrderController.Instance.GetPlayerInfo(me.Id).GetCoinTarget().GetComponent<Text>().text);
            Click("EndTurn");
            Until(() => Decided<PurchasingPhaseAction>(me));
            Assert.Equal((ai.Id, tile), (Decision<PurchasingPhaseAction>(me).FromPlayer, Decision<PurchasingPhaseAction>(me).TileIndex));
            Assert.Contains(tile, me.TilesToPlace);

            // Construction: a tile dropped where it fits waits there; another tile picked up sends it
            // back; a slot where a tile does not fit keeps it out. Each tile is then dropped, turned
            // and confirmed.
            Until(() => game.GamePhase == GamePhase.ConstructionPhase && Hand().Any(t => t.DragTriggerDir == DragTriggerDir.Any));
            var waiting = Hand().Last();
            DragTo(waiting, () => Slots().First(s => s.legalOrientations.Count > 0));
            Assert.True(EndTurnButton.Instance.Active);
            DragTo(Hand().First(), () => Slots().First(s => s.legalOrientations.Count == 0));
            Assert.All(Hand(), t => Assert.Equal(Vector2.zero, t.GetComponent<RectTransform>().anchoredPosition));
            Assert.False(EndTurnButton.Instance.Active);
            var placed = new List<(TileDragController tile, TileDropController slot, Vector2 at, int orientation)>();
            for (int n = 0; n < 4 && me.TilesToPlace.Count > 0; n++)
            {
                var next = Hand().First();
                TileDropController slot = null;
                DragTo(next, () => slot = Slots().First(s => s.legalOrientations.Count > 0));
                Click(next.GetComponent<Button>());
                // The click turns a tile that has another legal rotation there.
                Assert.Equal(slot.legalOrientations[slot.HasOrientationOptions() ? 1 : 0], next.GetOrientation());
                placed.Add((next, slot, slot.GetComponent<RectTransform>().anchoredPosition, next.GetOrientation()));
                Click("EndTurn");
                Step(10);
            }

            Until(() => game.CurrentRoundIndex == 1 && EndTurnButton.Instance.Active);
            Assert.Empty(Engine.Exceptions);
            Assert.Contains(placed, p => p.slot.HasOrientationOptions());
            foreach (var p in placed)
            {
                // The rules hold the tile where it lies on the seat's map, turned as shown.
                Assert.Equal(p.tile.TileID, me.Tiles[(18 - (int)p.slot.tilePosition.y) * 37 + (int)p.slot.tilePosition.x + 18]);
                Assert.Equal(p.orientation, game.LandscapeTiles[p.tile.TileID].Orientation);
                Assert.Equal((me.Name, p.at), (p.tile.transform.parent.name, p.tile.GetComponent<RectTransform>().anchoredPosition));
            }
        }

        [Fact]
        public void TwoHotSeatHumansPlayARoundAndTheViewHandsOver()
        {
            Start(null, null);
            for (int turn = 0; turn < 20 && game.CurrentRoundIndex == 0; turn++)
            {
                Until(() => EndTurnButton.Instance.Active || game.GamePhase == GamePhase.ConstructionPhase && Hand().Any(t => t.DragTriggerDir == DragTriggerDir.Any && game.AwaitingInputFromPlayers.Contains(t.PlayerID)));
                Step(10);
                var seat = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
                // The view shows the seat whose turn it is: its hand, its panel, its map.
                Assert.Contains(seat.Id, game.AwaitingInputFromPlayers);
                Assert.All(Hand(), t => Assert.Equal(seat.Id, t.PlayerID));
                Assert.Equal(seat.Name, Text("Commerce/nameText"));
                Assert.Equal(0f, Object.FindObjectOfType<HotSeatBlend>().GetComponent<CanvasGroup>().alpha);
                if (game.GamePhase == GamePhase.SetPricePhase)
                {
                    Click("up 2");
                }
                else if (game.GamePhase == GamePhase.PurchasingPhase)
                {
                    Assert.StartsWith(seat.Name, Text("Map/title"));
                    Assert.DoesNotContain(Offers(), o => o.PlayerId == seat.Id);
                    DragTo(Tile(Offers().First(o => o.Price > 0 && o.Price <= seat.Gold).Slot), () => Object.FindObjectOfType<TileShopDropController>());
                }
                else
                {
                    Assert.StartsWith(seat.Name, Text("Map/title"));
                    DragTo(Hand().First(), () => Slots().First(s => s.legalOrientations.Count > 0));
                }
                Click("EndTurn");
                Step(10);
            }

            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1, game.CurrentRoundIndex);
            foreach (var seat in game.Players.Values)
            {
                Assert.Equal(new[] { 1, 2, -1 }, Decision<SetTileValuesAction>(seat).Prices);
                Assert.NotEqual(Guid.Empty, Decision<PurchasingPhaseAction>(seat).FromPlayer);
                Assert.Equal(seat.TileList.Count - 1, game.UndoActions.OfType<PlaceTileAction>().Count(a => a.UndoPlayer == seat.Id));
            }
        }

        [Theory]
        [InlineData(null, "easy", null, "easy")]
        [InlineData(null, null, "easy")]
        [InlineData(null, null, null)]
        [InlineData(null, null, "easy", null)]
        public void HumanSeatsBesideAISeatsPlayToTheGameOverByClicksAndDrops(params string[] kinds)
        {
            Start(kinds);
            // Every seat's entry shows the gold that the rules hold.
            void Golds() => Assert.All(game.Players.Values, p => Assert.Equal(p.Gold + "", TurnOrderController.Instance.GetPlayerInfo(p.Id).GetCoinTarget().GetComponent<Text>().text));
            while (true)
            {
                Until(() => scene.GameOver.alpha == 1f || EndTurnButton.Instance.Active || Hand().Any(t => t.DragTriggerDir == DragTriggerDir.Any));
                Golds();
                if (scene.GameOver.alpha == 1f) break;
                // The construction hand is played at once; the shops open a moment after the turn.
                if (game.GamePhase != GamePhase.ConstructionPhase) Step(10);
                // The screen shows a seat played here that the rules await: its hand, its name, its
                // map and, in the purchase, every other seat's offers.
                var seat = game.Players[MainGameScreenManager.Instance.ActiveLocalPlayer];
                Assert.Null(kinds[game.PlayerGuidsSorted.IndexOf(seat.Id)]);
                Assert.Contains(seat.Id, game.AwaitingInputFromPlayers);
                Assert.Equal(game.GamePhase == GamePhase.ConstructionPhase ? seat.TilesToPlace : seat.AvailableTiles, Hand().Select(t => t.TileID));
                Assert.Equal(seat.Name, Text("Commerce/nameText"));
                Assert.True(game.GamePhase == GamePhase.SetPricePhase || Text("Map/title").StartsWith(seat.Name));
                int done = game.UndoActions.Count(a => a.UndoPlayer == seat.Id);
                var phase = game.GamePhase;
                if (phase == GamePhase.SetPricePhase)
                {
                    Click("up 2");
                }
                else if (phase == GamePhase.PurchasingPhase)
                {
                    var offers = Offers().Where(o => o.Price >= 0).ToList();
                    Assert.Equal(game.Players.Values.Where(p => p != seat).SelectMany(p => p.AvailableTiles.Select((t, i) => (p.Id, t, p.TilePrices[i]))).Where(o => o.Item3 >= 0).OrderBy(o => o.t),
                        offers.Select(o => (o.PlayerId, o.TileIndex, o.Price)).OrderBy(o => o.TileIndex));
                    // A tile waits in the drop while another seat's tile is picked up and let go
                    // over nothing: the end of the turn buys the tile in the drop.
                    var buy = offers.FirstOrDefault(o => o.Price > 0 && o.Price <= seat.Gold);
                    if (buy != null)
                    {
                        DragTo(Tile(buy.Slot), () => Object.FindObjectOfType<TileShopDropController>());
                        var other = offers.FirstOrDefault(o => o.PlayerId != buy.PlayerId && o.Price > 0 && o.Price != buy.Price);
                        if (other != null) DragTo(Tile(other.Slot), () => Tile(other.Slot));
                    }
                }
                else if (!EndTurnButton.Instance.Active)
                {
                    DragTo(Hand().First(), () => Slots().First(s => s.legalOrientations.Count > 0));
                }
                Click("EndTurn");
                // The turn reaches the rules (a hot seat's prices go with the next seat's): the tile
                // confirmed is placed, and the purchase shown is the one made.
                Until(() => phase == GamePhase.SetPricePhase || game.UndoActions.Count(a => a.UndoPlayer == seat.Id) > done);
                if (phase == GamePhase.PurchasingPhase) Golds();
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AServerGamesSeatOpenedInTheConstructionPlacesItsHandThroughTheHub()
        {
            var server = new IXSGameServer();
            var seats = new[] { "Ailsa", "Brodie", "Callum" }.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
            var gd = new CustomGameDescription { GameId = Guid.NewGuid(), GameType = GameType.MultiplayerAsynchrounous, TurnTimeInMinutes = 5, SortedPlayerNamePairs = seats, AdditionalGameData = new IXSAdditionalData { RandomSeed = 7 } };
            var id = server.CreateGame(gd, null, seats.Skip(1).Select(p => p.Id).ToList());
            var live = server.GetGame(id);
            var here = live.Players[seats[0].Id];
            // The seat played here prices and buys elsewhere; it is opened here in its construction.
            while (live.GamePhase != GamePhase.ConstructionPhase)
            {
                var prices = IXSBaseAI.GetAllSetPricePhaseChoices(live, here.Id);
                var buy = live.GamePhase == GamePhase.PurchasingPhase ? IXSBaseAI.GetAllPurchasingPhaseChoices(live, here.Id)[0] : default;
                server.EndTurn(id, here.Id, new object[] { live.GamePhase == GamePhase.SetPricePhase ? new RequestSetPriceSignal(id, here.Id, prices[0]) : new RequestPurchaseSignal(id, here.Id, buy.Key, buy.Value) });
            }
            int tiles = here.TilesToPlace.Count;
            scene = new Scene(seats.Select(p => p.Name).ToList());
            garvoVoSignalRHubRunner.Server = server.Answer;
            try
            {
                ((MenuManager)MenuManager.Instance).OpenServerGame(id, new List<Guid> { here.Id });
                while (here.TilesToPlace.Count > 0)
                {
                    Until(() => Hand().Any(t => t.DragTriggerDir == DragTriggerDir.Any));
                    DragTo(Hand().First(), () => Slots().First(s => s.legalOrientations.Count > 0));
                    Click("EndTurn");
                    Step(10);
                }
                Assert.Equal(tiles, server.GetStream(id).OfType<RequestPlaceTileMessage>().Count(m => m.PlayerId == here.Id));
                Assert.Equal(1, live.CurrentRoundIndex);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                garvoVoSignalRHubRunner.Server = null;
            }
        }

        [Fact]
        public void TilesThatFitNowhereAreDiscardedByTheEndTurnButton()
        {
            // Round 1 of a hot-seat game whose boards are closed to the all-pasture tiles in hand,
            // taken up by the client as a reload would.
            var mm = new Recorder();
            var g = ClosedInRound1(mm);
            Guid a = Seat(g, 0), b = Seat(g, 1);
            new Scene(new List<string> { "P0", "P1" });
            GameHolder.Instance.Games[g.Id] = new GameData<Game, Player, Statistics> { Data = g, IsLocal = true, AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid> { a, b } };
            GameHolder.Instance.SetCurrentGame(g.Id);
            MainGameScreenManager.Instance.UpdateHUDInfos();
            MainGameScreenManager.Instance.SetActiveLocalPlayer(a, true, string.Empty);
            MessageManager.Instance.InteractionConstructionPhase(a, new List<int>(g.Players[a].TilesToPlace), false);

            // Each seat's button discards its tile; the second seat gets the view after the first.
            foreach (var seat in new[] { a, b })
            {
                Until(() => EndTurnButton.Instance.Active && MainGameScreenManager.Instance.ActiveLocalPlayer == seat);
                Click("EndTurn");
            }
            Until(() => g.CurrentRoundIndex == 2);
            Assert.Empty(Engine.Exceptions);
            Assert.Contains(Pasture, g.UnplacedTiles);
            Assert.Contains(Pasture2, g.UnplacedTiles);
        }

        private void Start(params string[] kinds)
        {
            var names = new List<string> { "Ailsa", "Brodie", "Callum", "Dougie" }.Take(kinds.Length).ToList();
            scene = new Scene(names);
            var ais = Scene.AddAIs(kinds);
            scene.StartButton.onClick.AddListener(() => ((MenuManager)MenuManager.Instance).StartLocalGame(names, ais, 7, null));
            scene.StartButton.onClick.Invoke();
            Step();
            game = GameHolder.Instance.GetCurrentGameData().Data;
        }

        private bool Decided<T>(Player player) where T : IXSActionBase => game.UndoActions.OfType<T>().Any(a => a.UndoPlayer == player.Id);

        private T Decision<T>(Player player) where T : IXSActionBase => game.UndoActions.OfType<T>().First(a => a.UndoPlayer == player.Id);

        /// <summary>The tiles in the hand, in slot order.</summary>
        private static List<TileDragController> Hand() => TileSlotController.Instance.transform.Cast<Transform>().SelectMany(slot => slot.Cast<Transform>()).Select(t => t.GetComponent<TileDragController>()).ToList();

        /// <summary>The filled slots of the shops on screen.</summary>
        private static List<TilePurchaseController> Offers() => Object.FindObjectsOfType<TilePurchaseController>().Where(o => !o.IsEmpty && o.transform.parent.GetComponent<CanvasGroup>().alpha > 0.5f).ToList();

        private static List<TileDropController> Slots() => Object.FindObjectsOfType<TileDropController>().ToList();

        private static TileDragController Tile(Transform slot) => slot.GetChild(0).GetComponent<TileDragController>();

        private static string Text(string path) => Object.FindObjectsOfType<Text>().Single(t => t.transform.parent.name + "/" + t.name == path).text;

        private static void Click(string name) => Click(Object.FindObjectsOfType<Button>().Single(b => b.name == name));

        private static void Click(Button button) => button.onClick.Invoke();

        /// <summary>
        /// Drags the tile onto the target chosen once the drag has begun and lets it go there, as
        /// the event system calls the handlers; during runs while the tile is held.
        /// </summary>
        private static void DragTo(TileDragController tile, Func<Component> target, Action during = null)
        {
            var pointer = new PointerEventData();
            tile.OnBeginDrag(pointer);
            during?.Invoke();
            var to = target();
            pointer.position = new Vector2(to.transform.position.x, to.transform.position.y);
            tile.OnDrag(pointer);
            (to as IPointerEnterHandler)?.OnPointerEnter(pointer);
            tile.OnDrag(pointer);
            (to as IDropHandler)?.OnDrop(pointer);
            tile.OnEndDrag(pointer);
            Step(5);
        }

        private static void Until(Func<bool> condition)
        {
            for (int frame = 0; frame < 3000 && !condition(); frame++)
            {
                Step();
            }
            Assert.True(condition());
        }

        private static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(0.1f);
                while (MessageManager.Instance.AIThinking)
                {
                    Thread.Sleep(1);
                }
            }
        }
    }
}
