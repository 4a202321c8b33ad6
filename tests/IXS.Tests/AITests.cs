using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Xunit;

namespace IXS.Tests
{
    /// <summary>
    /// Seats played as the client plays them: each Interaction* is queued, then the seat's AI answers
    /// it with Do*, whose Request* runs the rules at once; DoEndTurn answers InteractionEndTurn.
    /// </summary>
    public class AISeats : IXSDummyMessageManager
    {
        public Game G;
        public readonly Dictionary<Guid, IIXSAI> Ais = new Dictionary<Guid, IIXSAI>();
        /// <summary>
        /// Prompts still to answer, in the order the rules issued them; Tiles is set only for
        /// construction prompts, and the games end their loops when this is empty.
        /// </summary>
        public readonly Queue<(string Kind, Guid Seat, List<int> Tiles)> Todo = new Queue<(string, Guid, List<int>)>();
        /// <summary>The requests of the current decision, with the live generator's state when each was sent.</summary>
        public readonly List<(Action<Game, IIXSMessageManager> Run, CoreClrRandom Rng)> Sent = new List<(Action<Game, IIXSMessageManager>, CoreClrRandom)>();
        /// <summary>
        /// Set by DisplayVictory to the order the rules report; null until then.
        /// </summary>
        public List<Guid> Victory;

        public AISeats(int seats, int seed, Func<Game, int, IIXSAI> ai)
        {
            // Seat i gets the Guid whose first field is i + 1 and whose other bytes are zero, so
            // player ids are the same on every run while the game id is a fresh Guid.NewGuid().
            var pairs = Enumerable.Range(0, seats).Select(i => new PlayerIdNamePic { Id = new Guid(i + 1, 0, 0, new byte[8]), Name = "P" + i }).ToList();
            G = GameLogicController.CreateNewGame(GameType.SinglePlayerHotseat, Guid.NewGuid(), 5, pairs, false, null, seed, false, false);
            for (int i = 0; i < seats; i++) Ais[pairs[i].Id] = ai(G, i);
            new GameLogicController().StartGame(G, this);
        }

        public override void InteractionSetPricePhase(Guid p) { Todo.Enqueue(("price", p, null)); }
        public override void InteractionPurchasingPhase(Guid p, bool reload) { Todo.Enqueue(("buy", p, null)); }
        public override void InteractionConstructionPhase(Guid p, List<int> tiles, bool reload) { Todo.Enqueue(("place", p, tiles)); }
        public override void InteractionEndTurn(Guid p) { Todo.Enqueue(("end", p, null)); }
        public override void DisplayVictory(List<Guid> order) { Victory = order; }
        /// <summary>
        /// Each request is wrapped in a closure over its arguments, so Step can run the very same
        /// call again on a cloned game.
        /// </summary>
        public override void RequestSetPrice(Guid p, List<int> x) { Send((g, mm) => GameLogicController.RequestSetPrice(g, p, mm, x)); }
        public override void RequestPurchase(Guid p, Guid from, int tile) { Send((g, mm) => GameLogicController.RequestPurchase(g, p, mm, from, tile)); }
        public override void RequestPlaceTile(Guid p, int t, int x, int y, int o) { Send((g, mm) => GameLogicController.RequestPlaceTile(g, p, mm, t, x, y, o)); }
        public override void RequestEndTurn(Guid p) { Send((g, mm) => GameLogicController.RequestEndTurn(g, p, mm)); }

        private void Send(Action<Game, IIXSMessageManager> run)
        {
            // The generator is copied before the call runs, so Rng keeps the state the request
            // started from after the live generator moves on.
            Sent.Add((run, new CoreClrRandom(G.RandGenerator)));
            run(G, this);
        }

        /// <summary>
        /// Answers the next prompt. When checked, the live game must end up exactly as a clone of it
        /// taken before the decision with the one request applied; lines matching ignore are left out.
        /// </summary>
        public (string Kind, Guid Seat) Step(bool check, Regex ignore = null)
        {
            var (kind, p, tiles) = Todo.Dequeue();
            var ai = Ais[p];
            // The clone is taken before the AI is asked; the reference-keyed map keeps objects
            // shared in the game shared in the copy, and keeps distinct objects that compare equal
            // distinct.
            var expected = check ? (Game)Clone(G, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)) : null;
            // Cleared per decision so Assert.Single counts only this decision's requests; an
            // answer that sends none or two fails.
            Sent.Clear();
            if (kind == "price") ai.DoSetPricePhase(G, this, p);
            else if (kind == "buy") ai.DoPurchasingPhase(G, this, p);
            else if (kind == "place") ai.DoConstructionPhase(G, this, p, tiles);
            else ai.DoEndTurn(G, this, p);
            Assert.Single(Sent);
            if (check)
            {
                // The random and the test AI draw from the live generator by design.
                if (ignore != null) expected.RandGenerator = Sent[0].Rng;
                Sent[0].Run(expected, new IXSDummyMessageManager());
                AssertSame(Dump(expected), Dump(G), ignore, "The game after the " + kind + " of " + G.Players[p].Name + " and with its request alone");
            }
            return (kind, p);
        }

        /// <summary>A deep clone of any object graph by its fields, keeping shared references shared.</summary>
        public static object Clone(object o, Dictionary<object, object> done)
        {
            if (o == null) return null;
            var t = o.GetType();
            // Immutable leaves are shared rather than copied, and Type objects stay the runtime's
            // own.
            if (t.IsPrimitive || t.IsEnum || o is string || o is Type) return o;
            // A reference object met before gives back its existing copy, which keeps sharing and
            // ends cycles; boxed value types have no identity to keep, so each is copied anew.
            if (!t.IsValueType && done.TryGetValue(o, out var seen)) return seen;
            if (o is Array a)
            {
                // Arrays of primitives are copied flat; other arrays are made empty and registered
                // in done before their elements are cloned, so an element that points back at the
                // array finds the copy.
                var c = t.GetElementType().IsPrimitive ? (Array)a.Clone() : Array.CreateInstance(t.GetElementType(), a.Length);
                done[o] = c;
                if (!t.GetElementType().IsPrimitive) for (int i = 0; i < a.Length; i++) c.SetValue(Clone(a.GetValue(i), done), i);
                return c;
            }
            // No constructor runs, so the copy holds only what the field loop sets; it is
            // registered before the loop so cycles through its fields resolve to it.
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) done[o] = copy;
            // DeclaredOnly on each level of the base chain reaches private fields of base classes,
            // which GetFields on the derived type alone does not return.
            for (var tt = t; tt != null; tt = tt.BaseType)
                foreach (var f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Clone(f.GetValue(o), done));
            return copy;
        }

        /// <summary>Every value reachable from o, one "path=value" line each; dictionaries in key order, times left out.</summary>
        public static string Dump(object o)
        {
            var sb = new StringBuilder();
            Walk(o, "", sb, new HashSet<object>(ReferenceEqualityComparer.Instance));
            return sb.ToString();
        }

        private static void Walk(object o, string path, StringBuilder sb, HashSet<object> onPath)
        {
            var t = o?.GetType();
            // Leaves are one line each, a null as path=null; Guid is listed because as a struct it
            // would otherwise be walked field by field.
            if (o == null || t.IsPrimitive || t.IsEnum || o is string || o is Guid) { sb.Append(path).Append('=').Append(o ?? "null").Append('\n'); return; }
            // Times are skipped so clock-dependent values cannot make two equal games differ.
            // onPath holds only the current chain of objects, so a cycle is cut while an object
            // shared by two paths is written under both.
            if (o is DateTime || o is TimeSpan || !onPath.Add(o)) return;
            // Entries are sorted by the ordinal text of their keys, so hash order cannot make
            // equal games dump differently; dictionaries get no count line.
            if (o is IDictionary d)
                foreach (var k in d.Keys.Cast<object>().OrderBy(k => k.ToString(), StringComparer.Ordinal)) Walk(d[k], path + "[" + k + "]", sb, onPath);
            else if (o is IEnumerable e)
            {
                // Collections show only their items, so internals of a list such as its version
                // counter never enter the dump.
                var items = e.Cast<object>().ToList();
                // A collection of non-null primitives fits on one line, e.g. path=[3,0,7]; an
                // empty one gives path=[] since All holds on no items, and the count line follows
                // either way.
                if (items.All(x => x != null && x.GetType().IsPrimitive)) sb.Append(path).Append("=[").Append(string.Join(",", items)).Append("]\n");
                else for (int i = 0; i < items.Count; i++) Walk(items[i], path + "[" + i + "]", sb, onPath);
                sb.Append(path).Append("#=").Append(items.Count).Append('\n');
            }
            else
            {
                // Other objects print their type name, then every field down the base chain; an
                // auto-property's backing field <Name>k__BackingField appears as Name.
                sb.Append(path).Append(':').Append(t.Name).Append('\n');
                for (var tt = t; tt != null; tt = tt.BaseType)
                    foreach (var f in tt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        Walk(f.GetValue(o), path + "." + f.Name.Replace("k__BackingField", "").Trim('<', '>'), sb, onPath);
            }
            // Leaving the object takes it off the path, so a later sibling may walk it again.
            onPath.Remove(o);
        }

        public static void AssertSame(string expected, string actual, Regex ignore = null, string what = "")
        {
            var a = expected.Split('\n').Where(l => ignore == null || !ignore.IsMatch(l)).ToList();
            var b = actual.Split('\n').Where(l => ignore == null || !ignore.IsMatch(l)).ToList();
            // The diff in the message is a set difference capped at ten lines; it can be empty
            // when only the order or number of repeated lines differs, which SequenceEqual still
            // catches.
            var diff = a.Except(b).Select(l => "- " + l).Concat(b.Except(a).Select(l => "+ " + l)).Take(10);
            Assert.True(a.SequenceEqual(b), what + " differs:\n" + string.Join("\n", diff));
        }
    }

    public class AITests
    {
        /// <summary>
        /// What the random and the test AI leave behind by the code's design: the last orientation
        /// tried on tiles still to place (PlacePiece onlytry), the cell of a rehearsed placement, and
        /// a rehearsed purchase's old price on the pending action.
        /// </summary>
        private static readonly Regex Leftovers = new Regex(@"\.(Orientation|Coordinate|OldPrice)");

        [Fact]
        public void ARandomAnEasyAndATestAISeatPlayAWholeGameAndEachDecisionChangesTheGameOnlyByItsRequest()
        {
            var c = new AISeats(3, 7, (g, i) => i == 0 ? new IXSRandomAI() : i == 1 ? (IIXSAI)new IXSEasyAI(g, 4) : new IXSTestAI());
            var easy = c.G.PlayerGuidsSorted[1];
            // The loop ends only when no prompt is left; the 400-step cap turns an endless game
            // into a failure that names the phase.
            for (int steps = 0; c.Todo.Count > 0; steps++)
            {
                Assert.True(steps < 400, "the game stalls in " + c.G.GamePhase);
                var seat = c.Todo.Peek().Seat;
                // Only the easy AI's decisions are compared in full; the other seats drop the
                // Leftovers lines and replay from the generator state at send time.
                c.Step(true, seat == easy ? null : Leftovers);
            }
            Assert.Equal(GamePhase.EndPhase, c.G.GamePhase);
            Assert.True(c.G.MetaGameInfos.GameEnded);
            Assert.Equal(6, c.G.CurrentRoundIndex);
            // Scores are compared, not ids, so players with equal scores may stand in either order
            // in the victory list.
            Assert.Equal(c.G.PlayerGuidsSorted.OrderByDescending(p => c.G.Players[p].Score).Select(p => c.G.Players[p].Score), c.Victory.Select(p => c.G.Players[p].Score));
            Assert.All(c.G.Players.Values, p => Assert.True(p.TileList.Count > 6, p.Name + " built " + p.TileList.Count));
        }

        /// <summary>
        /// The hard AI builds here once while another seat's end of turn is still pending, which its
        /// copies must end themselves for its search to reach the round's end.
        /// </summary>
        [Fact]
        public void TheEasyAndTheHardAIDecidePricesPurchasesAndPlacementsOnCopiesAndChangeTheGameOnlyByTheirRequests()
        {
            var c = new AISeats(3, 5, (g, i) => i == 0 ? new IXSHardAI(g) : i == 1 ? (IIXSAI)new IXSEasyAI(g, 0) : new IXSRandomAI());
            var done = new HashSet<string>();
            // With ignore null the hard and easy AI replay from the cloned generator, so their
            // decisions must not draw from the live one; the random seat is stepped unchecked.
            while (c.G.CurrentRoundIndex < 2)
            {
                var seat = c.Todo.Peek().Seat;
                var ai = c.Ais[seat];
                var step = c.Step(!(ai is IXSRandomAI));
                done.Add(ai.GetType().Name + " " + step.Kind);
            }
            // Both AIs must have made each kind of decision at least once in rounds 0 and 1.
            foreach (var ai in new[] { "IXSHardAI", "IXSEasyAI" })
                foreach (var kind in new[] { "price", "buy", "place" }) Assert.Contains(ai + " " + kind, done);
        }

        /// <summary>
        /// For every legal placement met in two random games, the AI's reckoning of the regions the
        /// tile completes, and of each of its fields' region's open edges and size, is what the
        /// rules make of the board once the tile is built.
        /// </summary>
        [Fact]
        public void TheAIReckonsTheRegionsOfAPlacementAsTheRulesBuildThem()
        {
            MethodInfo Private(string name) => typeof(IXSBaseAI).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo completes = Private("NumRegionsThisTileCompletes"), edges = Private("NumOpenEdgesInRegionIfPlaced"), size = Private("SizeOfRegionIfPlaced");
            foreach (var seed in new[] { 1, 5 })
                for (var c = new AISeats(2, seed, (g, i) => new IXSRandomAI()); c.Todo.Count > 0; c.Step(false))
                {
                    var (kind, id, _) = c.Todo.Peek();
                    // Other prompts, and construction prompts where the seat already has placement
                    // orders pending, are skipped.
                    if (kind != "place" || c.G.Players[id].TilePlacementOrders.Count > 0) continue;
                    foreach (var o in TileController.GetAllChoices(c.G, id, c.G.Players[id].TilesToPlace))
                    {
                        // Each choice works on its own Game copy, so the live game and the later
                        // choices see the board unchanged.
                        var copy = new Game(c.G);
                        var p = copy.Players[id];
                        var tile = copy.LandscapeTiles[o.TileId];
                        tile.Orientation = o.Orientation;
                        // The cell index is y * 37 + x, e.g. (18, 19) gives 721; closed counts the
                        // regions complete before the tile.
                        int closed = p.Regions.Values.Count(r => r.IsComplete()), cell = o.YPos * 37 + o.XPos;
                        // Reckoned before the tile is built: for each of the four field positions,
                        // the open edges and size the AI expects for that field's region.
                        var reckoned = Enumerable.Range(0, 4).Select(f => ((int)edges.Invoke(null, new object[] { copy, p, tile, cell, (Position)f }), (int)size.Invoke(null, new object[] { copy, p, tile, cell, (Position)f }))).ToList();
                        int completed = (int)completes.Invoke(null, new object[] { copy, p, o.TileId, o.XPos, o.YPos, 0, LandscapeType.None, 0 });
                        TileController.PlacePiece(copy, p, o.TileId, o.XPos, o.YPos, o.Orientation, false);
                        // PlacePiece with false leaves the placement as an order; committing the
                        // pending orders puts the tile on the board so its regions can be read.
                        new AIMessageManager { game = copy }.PlacePriorConstructionOrders(id);
                        var where = $"tile {o.TileId} at ({o.XPos}, {o.YPos}) turned {o.Orientation}";
                        Assert.True(p.Regions.Values.Count(r => r.IsComplete()) - closed == completed, where);
                        // Each field's region after building must match the reckoned (open edges,
                        // tile count) pair, in field order.
                        Assert.True(Enumerable.Range(0, 4).Select(f => p.Regions[tile.RegionIds[f]]).Select(r => (r.OpenEdges, r.TileIds.Count)).SequenceEqual(reckoned), where);
                    }
                }
        }

        /// <summary>With the sheep card to come, a tile is worth more by its own sheep, as many times as it holds.</summary>
        [Fact]
        public void TheSheepCardRaisesATilesValueByItsSheep()
        {
            // The two games differ only in the first card, 2 against 0; Rise is the difference in
            // seat 0's value of one tile between them.
            Game sheep = Recorder.NewGame(2, 3, new Recorder(), new List<int> { 2, 1, 3, 8 }), none = Recorder.NewGame(2, 3, new Recorder(), new List<int> { 0, 1, 3, 8 });
            double Rise(int t) => IXSBaseAI.incrementalFixedValueOfPiece(sheep, sheep.Players[sheep.PlayerGuidsSorted[0]], t, 0) - IXSBaseAI.incrementalFixedValueOfPiece(none, none.Players[none.PlayerGuidsSorted[0]], t, 0);
            double perSheep = Rise(1);
            Assert.True(perSheep > 0);
            // Every tile id below 74 must rise by its own sheep count times tile 1's rise, to nine
            // decimal places, so a tile without sheep must not rise at all.
            for (int t = 0; t < 74; t++) Assert.Equal(sheep.LandscapeTiles[t].GetAllLandscapeObjects(LandscapeObjectType.Sheep) * perSheep, Rise(t), 9);
        }

        [Fact]
        public void TheAIParametersReadTheSameUnderACommaDecimalCulture()
        {
            var loaded = IXSBaseAI.aiParameters.Cast<double>().ToList();
            var culture = CultureInfo.CurrentCulture;
            // The culture is restored in finally so a failed load cannot leave later tests under
            // the German culture.
            try
            {
                // de-DE writes decimals with a comma, so any parse that follows the current
                // culture would read the file differently here.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                IXSBaseAI.loadParameters("garvoVo.Logic.IXS.AI.aiParams.csv", true);
            }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(loaded, IXSBaseAI.aiParameters.Cast<double>());
        }

        private static Game Played(int seats, int seed, Func<Game, bool> until)
        {
            var c = new AISeats(seats, seed, (g, i) => new IXSRandomAI());
            while (!until(c.G)) c.Step(false);
            return c.G;
        }

        [Fact]
        public void ACopyPlaysOnThroughItsAIToTheEndAndBackWithoutTouchingTheOriginalAndValueCopyRefreshesIt()
        {
            var g = Played(3, 11, x => x.CurrentRoundIndex == 5 && x.GamePhase == GamePhase.PurchasingPhase);
            Assert.Contains(g.Players.Values, p => p.RoundScoringActions.Count > 0);   // scrolls are scored at the end
            var before = AISeats.Dump(g);
            var copy = new Game(g);
            // Single fails unless exactly one seat awaits input at this point.
            var buyer = copy.AwaitingInputFromPlayers.Single();
            var aimm = new AIMessageManager { game = copy, Ai = new IXSRandomAI() };
            // The undo count before the play-out, which the undo loop below rolls back to.
            int undos = copy.UndoActions.Count;

            aimm.RequestAIStopContinuing();
            var start = AISeats.Dump(copy);
            aimm.InteractionPurchasingPhase(buyer, false);           // held: the AI is not asked
            AISeats.AssertSame(start, AISeats.Dump(copy));
            aimm.RequestAIResumeContinuing();
            aimm.InteractionPurchasingPhase(buyer, false);           // the copy plays itself to its end
            Assert.True(copy.MetaGameInfos.GameEnded);
            Assert.Equal(GamePhase.EndPhase, copy.GamePhase);
            // The copy's whole play-out must leave the original untouched.
            AISeats.AssertSame(before, AISeats.Dump(g));

            while (copy.UndoActions.Count > undos) aimm.RequestUndo();
            // Undoing every action added since brings the copy back to the purchase prompt with
            // the original's scores and boards.
            Assert.Equal(GamePhase.PurchasingPhase, copy.GamePhase);
            Assert.Equal(new[] { buyer }, copy.AwaitingInputFromPlayers);
            Assert.Equal(g.Players.Values.Select(p => p.Score), copy.Players.Values.Select(p => p.Score));
            Assert.Equal(g.Players.Values.Select(p => p.Tiles), copy.Players.Values.Select(p => p.Tiles));
            AISeats.AssertSame(before, AISeats.Dump(g));

            g.ValueCopy(copy);
            // The refreshed copy is compared with a fresh copy of g rather than with g, so only
            // what the copy constructor itself sets is required.
            AISeats.AssertSame(AISeats.Dump(new Game(g)), AISeats.Dump(copy));
        }

        [Fact]
        public void PriorConstructionOrdersAreCommittedForValuationAndTakenBackAndNest()
        {
            // Two random seats play until someone in construction holds two or more tiles.
            var g = Played(2, 3, x => x.GamePhase == GamePhase.ConstructionPhase && x.Players.Values.Any(p => p.TilesToPlace.Count > 1));
            var copy = new Game(g);
            var p = copy.Players.Values.First(x => x.TilesToPlace.Count > 1);
            var aimm = new AIMessageManager { game = copy };
            var first = TileController.GetAllChoices(copy, p.Id, new List<int> { p.TilesToPlace[0] })[0];
            // The first placement stays an order for now; the pending dump below records the board
            // with it queued but not built.
            TileController.PlacePiece(copy, p, first.TileId, first.XPos, first.YPos, first.Orientation, false);
            int cell = first.YPos * 37 + first.XPos;
            var second = TileController.GetAllChoices(copy, p.Id, new List<int> { p.TilesToPlace[0] })[0];
            var pending = AISeats.Dump(copy);

            // Committing builds the queued tile: it sits in its cell, joins TileList and each of
            // its fields has a region id of 0 or more.
            aimm.PlacePriorConstructionOrders(p.Id);
            Assert.Equal(first.TileId, p.Tiles[cell]);
            Assert.Empty(p.TilePlacementOrders);
            Assert.Contains(first.TileId, p.TileList);
            Assert.True(copy.LandscapeTiles[first.TileId].RegionIds.All(r => r >= 0));
            TileController.PlacePiece(copy, p, second.TileId, second.XPos, second.YPos, second.Orientation, false);
            var inner = AISeats.Dump(copy);
            // A second commit on top of the first, so the two nest.
            aimm.PlacePriorConstructionOrders(p.Id);
            Assert.Equal(second.TileId, p.Tiles[second.YPos * 37 + second.XPos]);
            // Each undo takes back the latest commit only; the second returns to the queued state,
            // where the first cell reads 255 again.
            aimm.UndoPriorConstructionOrders();
            AISeats.AssertSame(inner, AISeats.Dump(copy));
            aimm.UndoPriorConstructionOrders();
            AISeats.AssertSame(pending, AISeats.Dump(copy));
            Assert.Equal(255, p.Tiles[cell]);
        }
    }
}
