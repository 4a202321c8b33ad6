/*
 * Builds the starting state for a new player and links it to the shared game. It fills default
 * counters and lists, clears a tile board, and places one starting tile whose id comes from the
 * player index. It then creates pasture, mountain and water regions around that tile, taking their
 * ids from the game's counter. It also writes the tile's region layout back into the game.
 * CastleRoadConnection pairs a tile id with a check position.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Logic.IXS.Controller
{
    public static class PlayerController
    {
        /// <summary>
        /// Besides returning the player, this changes the game: it advances NextRegionId by three
        /// and replaces RegionIds on the starting tile's entry in LandscapeTiles.
        /// </summary>
        public static Player CreatePlayer(string playerName, Game game, Guid playerID, int playerindex)
        {

            // An empty Guid gets a freshly generated id; any other value is kept.
            if (playerID == Guid.Empty)
                playerID = Guid.NewGuid();

            var result = new Player()
                {
                    Id = playerID,
                    Name = playerName,
                    Score = 0,
                    LandscapeObjects = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 },
                    WandererAbilities = new List<WandererAbilities>(),
                    AdditionalGoldIncome = 0,
                    AdditionalScoreIncome = 0,
                    AvailableTiles = new List<int>(),
                    BonusOneOrder = new int[] { 0, 0, 0 },
                    BonusTwoOrder = new int[] { 0, 0, 0 },
                    BonusThreeOrder = new int[] { 0, 0, 0 },
                    Gold = 0,
                    HeraldPosition = 0,
                    MerchantPosition = 0,
                    WarriorPosition = 0,
                    AxeIndex = -1,
                    MaxWandererActions = 2,
                    Regions = new Dictionary<int, Region>(),
                    RoundScoringActions = new List<Model.Actions.IXSActionBase>(),
                    TileList = new List<int>(),
                    TilePrices = new List<int>(3),
                    TilesToPlace = new List<int>(),
                    WandererReach = 4,
                    Tiles = new byte[1369],
                    WhiskyIncome = 5,
                    TilePlacementOrders = new List<KeyValuePair<int, byte>>(),
                    WhiskyTiles = new List<int>(),
                    Stats = new Statistics()
                };
            // Every board cell starts at 255, and only cell 684 is overwritten, so 255 marks a
            // cell with no tile.
            for (int i = 0; i < result.Tiles.Length; i++)
                result.Tiles[i] = 255;

            // The starting tile id is 74 plus the player index, so index 1 gives tile 75; the id
            // goes both on the board and into TileList.
            result.Tiles[684] = (byte)(74 + playerindex);
            result.TileList.Add(74 + playerindex);

            // Post-increment reads then advances the shared counter; with NextRegionId at 10, the
            // regions get 10, 11 and 12, leaving 13. The order of player creation therefore
            // decides region ids.
            int pasture = game.NextRegionId++;
            int mountain = game.NextRegionId++;
            int water = game.NextRegionId++;
            result.Regions.Add(pasture, new Region()
                {
                    Id = pasture,
                    LandscapeObjects = new int[(int)LandscapeObjectType.COUNT],
                    LandscapeType = LandscapeType.Pasture,
                    OpenEdges = 2,
                    TileIds = new List<int>() { 74 + playerindex }
                });

            result.Regions.Add(mountain, new Region()
            {
                Id = mountain,
                LandscapeObjects = new int[(int)LandscapeObjectType.COUNT],
                LandscapeType = LandscapeType.Mountain,
                OpenEdges = 1,
                TileIds = new List<int>() { 74 + playerindex }
            });
            result.Regions.Add(water, new Region()
            {
                Id = water,
                LandscapeObjects = new int[(int)LandscapeObjectType.COUNT],
                LandscapeType = LandscapeType.Water,
                OpenEdges = 1,
                TileIds = new List<int>() { 74 + playerindex }
            });

            // Tile ids 75 and 77 (indexes 1 and 3) put water in the second slot and mountain in
            // the fourth; other ids swap the two, and pasture fills slots one, three and five.
            if ((74 + playerindex) == 75 || (74 + playerindex) == 77)
            {
                game.LandscapeTiles[74 + playerindex].RegionIds = new int[] { pasture, water, pasture, mountain, pasture };
            }
            else
            {
                game.LandscapeTiles[74 + playerindex].RegionIds = new int[] { pasture, mountain, pasture, water, pasture };
            }
            return result;
        }
    }

    public class CastleRoadConnection
    {
        public int TileId { get; set; }
        public int Checkposition { get; set; }
    }
}
