using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;

namespace IXS.Tests
{
    /// <summary>
    /// Hand-made boards around the castles at (18, 18), and the requests that bring a started
    /// 2-player game to them. A placement is {tile, x, y, orientation}.
    /// </summary>
    public static class Boards
    {
        /// <summary>
        /// Seat 0 (castle 74: top P, left M, bottom P, right W, road top-bottom). Tile 11 hangs on
        /// the castle's road; water of 11, 1 and 13 closes; tile 1's mountain centre is closed.
        /// </summary>
        public static readonly int[][] Rich = { new[] { 11, 18, 19, 2 }, new[] { 1, 19, 19, 2 }, new[] { 64, 19, 18, 1 }, new[] { 13, 19, 20, 0 }, new[] { 5, 20, 18, 1 } };

        /// <summary>Seat 1 (castle 75): 58 on the castle road, 49 with its lighthouse scroll, 41. No edge left open takes an all-pasture tile.</summary>
        public static readonly int[][] Scroll = { new[] { 58, 18, 17, 3 }, new[] { 49, 19, 18, 1 }, new[] { 41, 18, 19, 3 } };

        /// <summary>Seat 0: a board whose open edges are all mountain or water.</summary>
        public static readonly int[][] Closed = { new[] { 0, 18, 17, 3 }, new[] { 44, 19, 17, 0 }, new[] { 71, 18, 19, 3 } };

        /// <summary>All-pasture tiles: they fit neither board above.</summary>
        public const int Pasture = 23, Pasture2 = 28;

        public static Guid Seat(Game g, int i) => g.PlayerGuidsSorted[i];

        /// <summary>Every player in turn order sets the given prices and ends the turn.</summary>
        public static void Price(Game g, Recorder mm, params int[][] bySeat)
        {
            foreach (var id in g.PlayerOrder.ToList())
            {
                GameLogicController.RequestSetPrice(g, id, mm, bySeat[g.PlayerGuidsSorted.IndexOf(id)].ToList());
                GameLogicController.RequestEndTurn(g, id, mm);
            }
        }

        /// <summary>Every buyer in turn order passes and ends the turn.</summary>
        public static void Pass(Game g, Recorder mm)
        {
            foreach (var id in g.PlayerOrder.ToList())
            {
                GameLogicController.RequestPurchase(g, id, mm, Guid.Empty, -1);
                GameLogicController.RequestEndTurn(g, id, mm);
            }
        }

        /// <summary>
        /// Prices of 1 and a pass for everyone, then the construction hands are replaced by the
        /// given tiles per seat (null keeps the dealt ones); the replaced tiles go back to the pool.
        /// </summary>
        public static void ToConstruction(Game g, Recorder mm, params int[][] hands)
        {
            Price(g, mm, g.PlayerGuidsSorted.Select(_ => new[] { -1, 1, 1 }).ToArray());
            Pass(g, mm);
            for (int i = 0; i < hands.Length; i++)
                if (hands[i] != null) g.UnplacedTiles.AddRange(g.Players[Seat(g, i)].TilesToPlace);
            for (int i = 0; i < hands.Length; i++)
            {
                if (hands[i] == null) continue;
                g.Players[Seat(g, i)].TilesToPlace = hands[i].ToList();
                g.UnplacedTiles.RemoveAll(hands[i].Contains);
            }
        }

        public static int[] Tiles(int[][] board) => board.Select(p => p[0]).ToArray();

        public static void Place(Game g, Recorder mm, Guid id, int[][] board)
        {
            foreach (var p in board) GameLogicController.RequestPlaceTile(g, id, mm, p[0], p[1], p[2], p[3]);
        }

        public static void Discard(Game g, Recorder mm, Guid id, int tile) => GameLogicController.RequestPlaceTile(g, id, mm, tile, -1, -1, 0);

        /// <summary>
        /// Round 0 of a 2-player game up to the end of its construction: seat 0 builds Rich, seat 1
        /// builds Scroll and discards the pasture tile; then seat 0 and seat 1 end their turns.
        /// </summary>
        public static void BuildRound0(Game g, Recorder mm)
        {
            ToConstruction(g, mm, Tiles(Rich), Tiles(Scroll).Append(Pasture).ToArray());
            Place(g, mm, Seat(g, 0), Rich);
            Place(g, mm, Seat(g, 1), Scroll);
            Discard(g, mm, Seat(g, 1), Pasture);
            GameLogicController.RequestEndTurn(g, Seat(g, 0), mm);
            GameLogicController.RequestEndTurn(g, Seat(g, 1), mm);
        }

        /// <summary>
        /// A 2-player game (seed 24, cards whisky then squares) brought to round 1's construction:
        /// seat 0 built Closed and seat 1 Scroll in round 0; now each holds an all-pasture tile
        /// (Pasture, Pasture2) that fits nowhere.
        /// </summary>
        public static Game ClosedInRound1(Recorder mm)
        {
            var g = Recorder.NewGame(2, 24, mm, new List<int> { 6, 0, 1, 2 });
            ToConstruction(g, mm, Tiles(Closed), Tiles(Scroll));
            Place(g, mm, Seat(g, 0), Closed);
            Place(g, mm, Seat(g, 1), Scroll);
            GameLogicController.RequestEndTurn(g, Seat(g, 0), mm);
            GameLogicController.RequestEndTurn(g, Seat(g, 1), mm);
            ToConstruction(g, mm, new[] { Pasture }, new[] { Pasture2 });
            return g;
        }
    }
}
