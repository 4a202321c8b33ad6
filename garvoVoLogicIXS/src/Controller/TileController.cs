/*
 * Places landscape tiles on each player's grid, 37 cells per row, where a cell index is y*37+x and
 * the byte 255 in player.Tiles marks an empty cell. Placement runs in two stages. PlacePiece
 * checks a tile against committed and pending neighbours and records it in
 * player.TilePlacementOrders, with a negative key for a discard. DoAllPlacementOrders later writes
 * every order into player.Tiles, links roads to the castle, updates regions, objects and income,
 * and clears the orders. GetBuildableSpaces and GetAllChoices list legal moves by calling
 * PlacePiece in trial mode. Side lookups turn a board Position into a tile field through the
 * tile's Orientation, and regions live in player.Regions, referenced by each tile's five
 * RegionIds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.AI;

#endregion

namespace garvoVo.Logic.IXS.Controller
{
    /// <summary>
    /// Holds no state of its own; every method reads or changes the Game, Player and LandscapeTile
    /// objects it is given.
    /// </summary>
    public static class TileController
    {
        /// <summary>
        /// Returns empty cells next to a committed tile or a pending order, leaving out cells
        /// already claimed by a pending order; each cell appears once. Candidates must be above 0,
        /// so cell 0 is never offered. Example: a tile at (5,2) sits at cell 79 and offers 78, 80,
        /// 42 and 116 when they are empty.
        /// </summary>
        public static List<int> GetBuildableSpaces(Player player,Game game)
        {
            // Cells already taken by this turn's orders; discards carry a negative key and are
            // skipped.
            List<int> pendingCells = new List<int>();
            foreach (var pendingOrder in player.TilePlacementOrders)
            {
                if (pendingOrder.Key >= 0){ pendingCells.Add(pendingOrder.Key);}  
            }
            List<int> buildableSpaces = new List<int>();
            //spaces that are adjacent to already placed tiles
            foreach (int tile in player.TileList)
            {
                // Neighbours of committed tiles come from the tile's stored Coordinate, not from
                // its cell index.
                LandscapeTile landscape = game.LandscapeTiles[tile];
                int placementLeft = (landscape.Coordinate.Y * 37 + landscape.Coordinate.X) - 1;
                int placementRight = (landscape.Coordinate.Y * 37 + landscape.Coordinate.X) + 1;
                int placementTop = ((landscape.Coordinate.Y - 1) * 37 + landscape.Coordinate.X);
                int placementBottom = ((landscape.Coordinate.Y + 1) * 37 + landscape.Coordinate.X);

                // A side is added only if its cell is in range, empty in player.Tiles, not
                // reserved by a pending order and not yet listed.
                if (placementLeft > 0 && placementLeft < player.Tiles.Length && player.Tiles[placementLeft] == 255 && !pendingCells.Contains(placementLeft) && !buildableSpaces.Contains(placementLeft)) { buildableSpaces.Add(placementLeft); }
                if (placementRight > 0 && placementRight < player.Tiles.Length && player.Tiles[placementRight] == 255 && !pendingCells.Contains(placementRight) && !buildableSpaces.Contains(placementRight)) { buildableSpaces.Add(placementRight); }
                if (placementTop > 0 && placementTop < player.Tiles.Length && player.Tiles[placementTop] == 255 && !pendingCells.Contains(placementTop) && !buildableSpaces.Contains(placementTop)) { buildableSpaces.Add(placementTop); }
                if (placementBottom > 0 && placementBottom < player.Tiles.Length && player.Tiles[placementBottom] == 255 && !pendingCells.Contains(placementBottom) && !buildableSpaces.Contains(placementBottom)) { buildableSpaces.Add(placementBottom); }
            }
            //spaces that are adjacent to spaces with pending placement orders
            foreach (int order in pendingCells)
            {
                // Pending orders are not in player.Tiles yet, so their neighbours come from the
                // order key; one row up or down is 37 cells.
                int placementLeft = order - 1;
                int placementRight = order + 1;
                int placementTop = order - 37;
                int placementBottom = order + 37;

                if (placementLeft > 0 && placementLeft < player.Tiles.Length && player.Tiles[placementLeft] == 255 && !pendingCells.Contains(placementLeft) && !buildableSpaces.Contains(placementLeft)) { buildableSpaces.Add(placementLeft); }
                if (placementRight > 0 && placementRight < player.Tiles.Length && player.Tiles[placementRight] == 255 && !pendingCells.Contains(placementRight) && !buildableSpaces.Contains(placementRight)) { buildableSpaces.Add(placementRight); }
                if (placementTop > 0 && placementTop < player.Tiles.Length && player.Tiles[placementTop] == 255 && !pendingCells.Contains(placementTop) && !buildableSpaces.Contains(placementTop)) { buildableSpaces.Add(placementTop); }
                if (placementBottom > 0 && placementBottom < player.Tiles.Length && player.Tiles[placementBottom] == 255 && !pendingCells.Contains(placementBottom) && !buildableSpaces.Contains(placementBottom)) { buildableSpaces.Add(placementBottom); }
            }
            return buildableSpaces;
        }

        /// <summary>
        /// Lists every tile, cell and orientation that PlacePiece accepts in trial mode, testing
        /// orientations 0 to 3 at each buildable cell. The list can be empty, and PlacePiece's
        /// discard path uses that to decide whether a discard is allowed. With
        /// restrictPermutations, tiles already ordered this turn limit where later tiles may go.
        /// </summary>
        public static List<ConstructionOrder> GetAllChoices(Game game,Guid playerId, List<int> tilesToPlace, bool restrictPermutations = false)
        {
            List<ConstructionOrder> choices = new List<ConstructionOrder>();
            Player player = game.Players[playerId];
            List<int> pendingTileIds = new List<int>();
            // Only this flag fills pendingTileIds; without it afterorder stays false and the
            // filter below never applies.
            if (restrictPermutations) 
            {
                foreach (var order in player.TilePlacementOrders)
                {
                    // Discards have negative keys and limit nothing.
                    if (order.Key < 0) continue;
                    pendingTileIds.Add(order.Value);
                }
            }
            List<int> buildableSpaces = GetBuildableSpaces(player,game);

            foreach (int tileId in tilesToPlace)
            {
                bool afterorder = false; //The tile (tileId) has to be in the range of the permitted tiles (above the largest current permited tile)
                // 255 is kept so empty neighbours always pass. Example: pending ids 12 and 40 with
                // tileId 20 give afterorder true and the allowed set {255, 40}.
                List<int> possibilitiesOrders = new List<int> { 255 };
                foreach (int pendingTileId in pendingTileIds)
                {
                    if (pendingTileId > tileId)
                    {
                        afterorder = true;
                        possibilitiesOrders.Add(pendingTileId);
                    }
                }
                foreach (int wpos in buildableSpaces)
                {
                    //Checks if we can place the tile compared to surrounding placed tiles
                    if (afterorder)
                    {
                        // While the filter is on, every in-range neighbour cell in player.Tiles
                        // must be empty or hold one of the larger pending ids, or this cell is
                        // skipped for this tile.
                        if (wpos > 36) { if (!possibilitiesOrders.Contains(player.Tiles[wpos-37])) { continue; } }
                        if (wpos > 0) { if (!possibilitiesOrders.Contains(player.Tiles[wpos-1])) { continue; } }
                        if (wpos < player.Tiles.Length - 1) { if (!possibilitiesOrders.Contains(player.Tiles[wpos+1])) { continue; } }
                        if (wpos < player.Tiles.Length - 37) { if (!possibilitiesOrders.Contains(player.Tiles[wpos+37])) { continue; } }
                    }

                    // Reverses y*37+x; for example, cell 79 gives x 5 and y 2.
                    int xpos = wpos % 37;
                    int ypos = wpos / 37;
                    for (int orientation = 0; orientation < 4; orientation++)
                    {
                        // Trial mode writes nothing but the shared tile's Orientation, so no
                        // orders are added here.
                        if (PlacePiece(game,player,tileId,xpos,ypos,orientation,true)) choices.Add(new ConstructionOrder{TileId = tileId, Orientation = orientation, XPos = xpos, YPos = ypos});
                    }
                }
            }
            return choices;
        }

        /// <summary>
        /// Checks and, unless onlytry is set, records a placement of tileId at (xpos, ypos) with
        /// the given orientation. A trial returns false on a conflict where a real call throws. A
        /// success adds an order to TilePlacementOrders but leaves player.Tiles as it is until
        /// DoAllPlacementOrders. A location below zero selects the discard path.
        /// </summary>
        public static bool PlacePiece(Game game, Player player, int tileId, int xpos, int ypos, int orientation, bool onlytry)
        {
            // Any row below 0 gives a negative location, e.g. (0, -1) gives -37, and that is how a
            // discard is requested.
            int location = (ypos * 37) + xpos;
            // Only real calls check ownership, so trials may test tiles the player does not hold.
            if (!onlytry && !player.TilesToPlace.Contains(tileId)) throw new Exception("Player doesn't have the tile he wants to place");
            // Discard path. It is refused while any legal choice remains, unless the game is a
            // copy. With onlytry it returns true and changes nothing. The discard is stored
            // as an order with a negative key, which DoAllPlacementOrders later turns into an
            // unplaced tile.
            if (location < 0)
            {
                //check if there are buildable spots we haven't looked at yet, that's an error if we have already reached this part of the code (as this will be the case only when game not in copy mode)
                List<ConstructionOrder> allChoices = GetAllChoices(game, player.Id, player.TilesToPlace);
                // GetAllChoices passes only positive buildable cells back to this method, so this
                // call does not enter the discard path again.
                if (allChoices.Count > 0)
                {
                    if (onlytry) return true;
                    if (!game.Copy) throw new Exception("Place could still place something");
                }
                if (onlytry) return true;
                player.TilesToPlace.Remove(tileId);
                player.TilePlacementOrders.Add(new KeyValuePair<int, byte>(location, (byte)tileId));
                return true;
            }
            else
            {
                // Only committed cells are tested here; tiles ordered this turn are found in the
                // order list below.
                if (player.Tiles[location] != 255)
                {
                    if (onlytry) return false;
                     throw new Exception("Already something on the placement position");
                }
                // The tile object belongs to the game, and its Orientation is set before any
                // check, in trial mode too. The side lookups below therefore read the rotated
                // sides, and the tile keeps the last orientation tried.
                LandscapeTile location_tile = game.LandscapeTiles[tileId];
                location_tile.Orientation = orientation;

                // A top side in row 0 gives a negative index, which the range tests below drop.
                int leftNeighborIndex = (ypos * 37) + xpos - 1;
                int rightNeighborIndex = (ypos * 37) + xpos + 1;
                int topNeighborIndex = ((ypos - 1) * 37) + xpos;
                int bottomNeighborIndex = ((ypos + 1) * 37) + xpos;

                LandscapeTile topNeighbor = null;
                LandscapeTile leftNeighbor = null;
                LandscapeTile bottomNeighbor = null;
                LandscapeTile rightNeighbor = null;

                bool hasNeighbor = false;

                // Tiles placed earlier this turn exist only in the order list, so they are found
                // here and win over committed cells in the side checks.
                foreach (KeyValuePair<int, byte> pl_order in player.TilePlacementOrders)
                {
                    if (pl_order.Key < 0) continue;
                    if (pl_order.Key == leftNeighborIndex)
                    {
                        leftNeighbor = game.LandscapeTiles[pl_order.Value];
                        hasNeighbor = true;
                        continue;
                    }
                    if (pl_order.Key == topNeighborIndex)
                    {
                        topNeighbor = game.LandscapeTiles[pl_order.Value];
                        hasNeighbor = true;
                        continue;
                    }
                    if (pl_order.Key == bottomNeighborIndex)
                    {
                        bottomNeighbor = game.LandscapeTiles[pl_order.Value];
                        hasNeighbor = true;
                        continue;
                    }
                    if (pl_order.Key == rightNeighborIndex)
                    {
                        rightNeighbor = game.LandscapeTiles[pl_order.Value];
                        hasNeighbor = true;
                        continue;
                    }
                }

                // A cell with no committed and no pending neighbour throws even in trial mode, so
                // trial callers must pass cells such as those from GetBuildableSpaces.
                if (((leftNeighborIndex < 0 || leftNeighborIndex >= player.Tiles.Length) || player.Tiles[leftNeighborIndex] == 255) &&
                    ((rightNeighborIndex < 0 || rightNeighborIndex >= player.Tiles.Length) || player.Tiles[rightNeighborIndex] == 255) &&
                    ((topNeighborIndex < 0 || topNeighborIndex >= player.Tiles.Length) || player.Tiles[topNeighborIndex] == 255) &&
                    ((bottomNeighborIndex < 0 || bottomNeighborIndex >= player.Tiles.Length) || player.Tiles[bottomNeighborIndex] == 255) && !hasNeighbor)
                {
                    throw new Exception("No neighbors to the new placement");
                }

                // Each side compares the neighbour's facing side with this tile's side after
                // rotation; any mismatch fails the whole placement.
                if (((leftNeighborIndex > 0 && leftNeighborIndex < player.Tiles.Length && player.Tiles[leftNeighborIndex] != 255)) || (leftNeighbor != null))
                {
                    
                    LandscapeTile ltile = null;
                    if (leftNeighbor != null)
                        ltile = leftNeighbor;
                    else
                        ltile = game.LandscapeTiles[player.Tiles[leftNeighborIndex]];

                    // This tile's Left meets the neighbour's Right.
                    if (GetLandscapeType(ltile, Position.Right) != GetLandscapeType(location_tile, Position.Left)) 
                    {
                        if (onlytry) return false;
                        throw new Exception("Left neighbor should be " + GetLandscapeType(location_tile, Position.Left) +
                            " but is " + GetLandscapeType(ltile, Position.Right));
                    }
                }

                if (((rightNeighborIndex > 0 && rightNeighborIndex < player.Tiles.Length && player.Tiles[rightNeighborIndex] != 255)) || (rightNeighbor != null))
                {
                    
                    LandscapeTile rtile = null;
                    if (rightNeighbor != null)
                        rtile = rightNeighbor;
                    else
                        rtile = game.LandscapeTiles[player.Tiles[rightNeighborIndex]];

                    if (GetLandscapeType(rtile, Position.Left) != GetLandscapeType(location_tile, Position.Right))
                    {
                        if (onlytry) return false;
                        throw new Exception("Right neighbor should be " + GetLandscapeType(location_tile, Position.Right) +
                            " but is " + GetLandscapeType(rtile, Position.Left));
                    }
                }

                if (((topNeighborIndex > 0 && topNeighborIndex < player.Tiles.Length && player.Tiles[topNeighborIndex] != 255)) || (topNeighbor != null))
                {
                    
                    LandscapeTile ttile = null;
                    if (topNeighbor != null)
                        ttile = topNeighbor;
                    else
                        ttile = game.LandscapeTiles[player.Tiles[topNeighborIndex]];

                    if (GetLandscapeType(ttile, Position.Bottom) != GetLandscapeType(location_tile, Position.Top))   
                    {
                        if (onlytry) return false;
                        throw new Exception("Top neighbor should be " + GetLandscapeType(location_tile, Position.Top) +
                            " but is " + GetLandscapeType(ttile, Position.Bottom));
                    }
                }

                if (((bottomNeighborIndex > 0 && bottomNeighborIndex < player.Tiles.Length && player.Tiles[bottomNeighborIndex] != 255)) || (bottomNeighbor != null))
                {
                    
                    LandscapeTile btile = null;
                    if (bottomNeighbor != null)
                        btile = bottomNeighbor;
                    else
                        btile = game.LandscapeTiles[player.Tiles[bottomNeighborIndex]];

                    if (GetLandscapeType(btile, Position.Top) != GetLandscapeType(location_tile, Position.Bottom))  
                    {
                        if (onlytry) return false;
                        throw new Exception("Bottom neighbor should be " + GetLandscapeType(location_tile, Position.Bottom) +
                            " but is " + GetLandscapeType(btile, Position.Top));
                    }
                }

                // Trial mode stops here, before anything but Orientation has been written.
                if (onlytry) return true;
                // DoAllPlacementOrders and the road helpers find the tile on the board through
                // this Coordinate.
                location_tile.Coordinate = new Coordinate { X = xpos, Y = ypos };

                player.TilesToPlace.Remove(tileId);

                //Remove duplicate if it exists and make sure that we removed all copies of the tile
                for (int i = player.TilePlacementOrders.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps indices valid during RemoveAt. Any earlier order for
                    // the same tile is dropped, so placing a tile again moves it instead of adding
                    // a second copy.
                    if (player.TilePlacementOrders[i].Value == (byte)tileId)
                    {
                        player.TilePlacementOrders.RemoveAt(i);
                    }
                }
                // The tile id is stored as a byte, the same form player.Tiles uses, where 255
                // means empty.
                player.TilePlacementOrders.Add(new KeyValuePair<int, byte>(location, (byte)tileId));

                return true;
            }
        }

        /// <summary>
        /// Commits the pending orders in list order, so a tile committed earlier in the batch
        /// counts as a neighbour for later ones. For each placed tile it writes the board, links
        /// castle roads, adds object counts and whisky income, joins or creates regions and reports
        /// completed ones. Discards go to game.UnplacedTiles, and the order list is cleared at the
        /// end.
        /// </summary>
        public static void DoAllPlacementOrders(Player player, Game game, IIXSMessageManager messageManager)
        {
            // With no orders nothing is shown, not even the focus message.
            if (player.TilePlacementOrders.Count == 0) return;
            messageManager.DisplayFocusPlayer(player.Id, game.CurrentRoundIndex, game.GamePhase);
            foreach (KeyValuePair<int, byte> order in player.TilePlacementOrders)
            {
                LandscapeTile location_tile = game.LandscapeTiles[order.Value];
                if (order.Key < 0)
                {
                    game.UnplacedTiles.Add(location_tile.Id);
                    messageManager.DisplayDiscardUnplacableTile(player.Id, location_tile.Id);
                    continue;
                }
                // The tile enters player.Tiles before the neighbour steps, because those helpers
                // read player.Tiles and not the order list.
                player.Tiles[order.Key] = order.Value;
                player.TileList.Add(location_tile.Id);
                // The tile's bonus scoring is added once, when it is committed.
                if (location_tile.BonusScore != null) player.RoundScoringActions.Add(location_tile.BonusScore);
                messageManager.DisplayPlacedTile(player.Id, order.Value, location_tile.Coordinate.X, location_tile.Coordinate.Y, location_tile.Orientation);
                
                int leftNeighborIndex = (location_tile.Coordinate.Y * 37) + location_tile.Coordinate.X - 1;
                int rightNeighborIndex = (location_tile.Coordinate.Y * 37) + location_tile.Coordinate.X + 1;
                int topNeighborIndex = ((location_tile.Coordinate.Y - 1) * 37) + location_tile.Coordinate.X;
                int bottomNeighborIndex = ((location_tile.Coordinate.Y + 1) * 37) + location_tile.Coordinate.X;

                // Castle links come before the object and whisky steps, which read
                // ConnectedToCastle. The neighbour indices are passed without a range check, and
                // CheckCastleConnection reads player.Tiles at them.
                CheckCastleConnection(player, game, topNeighborIndex, Position.Top, location_tile);
                CheckCastleConnection(player, game, leftNeighborIndex, Position.Left, location_tile);
                CheckCastleConnection(player, game, bottomNeighborIndex, Position.Bottom, location_tile);
                CheckCastleConnection(player, game, rightNeighborIndex, Position.Right, location_tile);
                // Once this tile is connected, neighbours that were not connected yet are tested
                // again through it.
                if (location_tile.ConnectedToCastle) PropagateRoad(player, game, location_tile, messageManager);

                // One count per LandscapeObjectType below COUNT, in enum order, which is also the
                // index into player.LandscapeObjects.
                List<int> objectCounts = new List<int>();
                for (int x = 0; x < (int)LandscapeObjectType.COUNT; x++)
                {
                    objectCounts.Add(location_tile.GetAllLandscapeObjects((LandscapeObjectType)x));
                }
                for (int x = 0; x < objectCounts.Count; x++)
                {
                    player.LandscapeObjects[x] += objectCounts[x];
                }

                // A new list is sent, so the receiver does not hold the list read below.
                messageManager.DisplayAddedLandscapeObjects(player.Id, new List<int>(objectCounts));

                if (location_tile.ConnectedToCastle)
                {
                    messageManager.DisplayTileConnectedByRoadToCastle(player.Id, location_tile.Id, location_tile.Coordinate.X, location_tile.Coordinate.Y);
                    // WhiskyTiles makes the income count once per tile, including tiles reached
                    // through PropagateRoad.
                    if (objectCounts[(int)LandscapeObjectType.Whisky] > 0 && !player.WhiskyTiles.Contains(location_tile.Id))
                    {
                        player.WhiskyIncome += objectCounts[(int)LandscapeObjectType.Whisky];
                        player.WhiskyTiles.Add(location_tile.Id);
                        messageManager.DisplayPlayerIncomeIncreased(player.Id, objectCounts[(int)LandscapeObjectType.Whisky], player.WhiskyIncome);
                    }
                }

                // Joins this tile's side fields to the regions of committed neighbours, closing
                // one open edge of each and merging regions that this tile links.
                CompleteExistingRegions(player, game, topNeighborIndex, Position.Top, location_tile);
                CompleteExistingRegions(player, game, leftNeighborIndex, Position.Left, location_tile);
                CompleteExistingRegions(player, game, bottomNeighborIndex, Position.Bottom, location_tile);
                CompleteExistingRegions(player, game, rightNeighborIndex, Position.Right, location_tile);

                // A side facing an empty or off-board cell whose field already got a region
                // through an adjacent field adds one open edge to it.
                if ((topNeighborIndex < 0 || topNeighborIndex > player.Tiles.Length || player.Tiles[topNeighborIndex] == 255) &&
                    GetRegionId(location_tile, Position.Top) > -1)
                {
                    player.Regions[GetRegionId(location_tile, Position.Top)].OpenEdges++;
                }
                if ((leftNeighborIndex < 0 || leftNeighborIndex > player.Tiles.Length || player.Tiles[leftNeighborIndex] == 255) &&
                    GetRegionId(location_tile, Position.Left) > -1)
                {
                    player.Regions[GetRegionId(location_tile, Position.Left)].OpenEdges++;
                }
                if ((bottomNeighborIndex < 0 || bottomNeighborIndex > player.Tiles.Length || player.Tiles[bottomNeighborIndex] == 255) &&
                    GetRegionId(location_tile, Position.Bottom) > -1)
                {
                    player.Regions[GetRegionId(location_tile, Position.Bottom)].OpenEdges++;
                }
                if ((rightNeighborIndex < 0 || rightNeighborIndex > player.Tiles.Length || player.Tiles[rightNeighborIndex] == 255) &&
                    GetRegionId(location_tile, Position.Right) > -1)
                {
                    player.Regions[GetRegionId(location_tile, Position.Right)].OpenEdges++;
                }

                // Sides still without a region start a new one here. This must follow
                // CompleteExistingRegions, or sides touching neighbours would get separate
                // regions, and CheckAndAddMissingRegion throws if it has to join a field that is
                // already set.
                CheckAndAddMissingRegion(player, game, location_tile, Position.Top);
                CheckAndAddMissingRegion(player, game, location_tile, Position.Left);
                CheckAndAddMissingRegion(player, game, location_tile, Position.Bottom);
                CheckAndAddMissingRegion(player, game, location_tile, Position.Right);

                // A centre joined to no side gets its own region with no open edges, so it is
                // reported as completed at once.
                if (location_tile.RegionIds[(int)Position.Center] == -1)
                {
                    Region newreg = new Region { Id = game.NextRegionId++, LandscapeObjects = new int[(int)LandscapeObjectType.COUNT], LandscapeType = location_tile.LandscapeTypes[(int)Position.Center], OpenEdges = 0, TileIds = new List<int> { location_tile.Id } };
                    player.Regions.Add(newreg.Id, newreg);
                    location_tile.RegionIds[(int)Position.Center] = newreg.Id;
                }

                List<int> Handled_Regions = new List<int>();
                // Fields 0 to 4 are the four sides and the centre; each adds its objects to its
                // region, even when several fields share one region.
                for (int i=0;i<5;i++)
                {
                    int regionid = location_tile.RegionIds[i];
                    Region region = player.Regions[regionid];
                    for (int x = 0; x < (int)LandscapeObjectType.COUNT; x++)
                    {
                        region.LandscapeObjects[x] += location_tile.LandscapeObjects[i][x];
                    }
                    // Completion is reported once for each distinct region this tile touches.
                    if (Handled_Regions.Contains(regionid)) continue;

                    Handled_Regions.Add(regionid);
                    if (region.OpenEdges == 0)
                    {
                        messageManager.DisplayCompletedRegion(player.Id, regionid);
                        // Region size is the number of tile ids it holds.
                        if (region.TileIds.Count > player.Stats.LargestAreaBuilt)
                            player.Stats.LargestAreaBuilt = region.TileIds.Count;
                    }
                }
            }
            // Clearing after the loop empties the pending state that GetBuildableSpaces and
            // PlacePiece read.
            player.TilePlacementOrders.Clear();
        }

        /// <summary>
        /// Creates a region for a side field that has none, with one open edge for that side, and
        /// pulls in same-type fields of this tile: the two adjacent sides, the centre and, only if
        /// one of those joined, the opposite side. Each side added raises OpenEdges by one; the
        /// centre does not. Example: field 0 Forest with fields 3 and 2 Forest joins 0, 3 and 2 for
        /// three open edges.
        /// </summary>
        private static void CheckAndAddMissingRegion(Player player, Game game, LandscapeTile tile, Position position)
        {
            if (GetRegionId(tile, position) < 0)
            {
                Region region = new Region { Id = game.NextRegionId++, LandscapeObjects = new int[(int)LandscapeObjectType.COUNT], LandscapeType = GetLandscapeType(tile, position), OpenEdges = 1, TileIds = new List<int> { tile.Id } };
                player.Regions.Add(region.Id, region);
                // Maps the board side to the tile field, e.g. Position value 1 with orientation 3
                // gives -2, wrapped to field 2.
                int startIndex = (int)position - tile.Orientation;
                if (startIndex < 0) startIndex += 4;
                tile.RegionIds[startIndex] = region.Id;

                int prevfield = startIndex - 1;
                if (prevfield < 0) prevfield += 4;
                int nextfield = startIndex + 1;
                if (nextfield > 3) nextfield -= 4;

                bool hadAdjacentfield = false;
                if (tile.LandscapeTypes[prevfield] == region.LandscapeType)
                {
                    // A field that is already set means two regions meet inside one tile, which
                    // this method cannot merge, so it throws.
                    if (tile.RegionIds[prevfield] > -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[prevfield] = region.Id;
                    region.OpenEdges++;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[nextfield] == region.LandscapeType)
                {
                    if (tile.RegionIds[nextfield] > -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[nextfield] = region.Id;
                    region.OpenEdges++;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[(int)Position.Center] == region.LandscapeType)
                {
                    if (tile.RegionIds[(int)Position.Center] > -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[(int)Position.Center] = region.Id;
                    hadAdjacentfield = true;
                }

                // The opposite side is reached only through a connecting field, so a same-type
                // opposite field with no link keeps a region of its own.
                if (hadAdjacentfield)
                {
                    int oppositefield = startIndex + 2;
                    if (oppositefield > 3) oppositefield -= 4;
                    if (tile.LandscapeTypes[oppositefield] == region.LandscapeType)
                    {
                        if (tile.RegionIds[oppositefield] > -1)
                            throw new Exception("Shouldn't get to a point where we have to merge regions here");
                        tile.RegionIds[oppositefield] = region.Id;
                        region.OpenEdges++;
                    }
                }
            }
        }

        /// <summary>
        /// If the neighbour cell is occupied, closes one open edge of the neighbour's region on the
        /// facing side, adds this tile to it and links this tile's side field to it. If that field
        /// already belongs to another region, the neighbour's region is merged into it and then
        /// removed. neighborindex must lie inside player.Tiles.
        /// </summary>
        private static void CompleteExistingRegions(Player player, Game game, int neighborindex, Position neighborpos, LandscapeTile tile)
        {
            if (player.Tiles[neighborindex] != 255)
            {
                LandscapeTile neighborTile = game.LandscapeTiles[player.Tiles[neighborindex]];
                int neighborRegionId = GetRegionId(neighborTile, GetOppositePosition(neighborpos));
                Region region = player.Regions[neighborRegionId];
                region.OpenEdges--;
                if (!region.TileIds.Contains(tile.Id)) region.TileIds.Add(tile.Id);

                int startIndex = (int)neighborpos - tile.Orientation;
                if (startIndex < 0) startIndex += 4;
                // A field still at -1 simply takes the neighbour's region.
                if (tile.RegionIds[startIndex] <= -1) tile.RegionIds[startIndex] = neighborRegionId;
                else if (tile.RegionIds[startIndex] != region.Id)
                {
                    Region newregion = player.Regions[tile.RegionIds[startIndex]];
                    foreach (int id in region.TileIds)
                    {
                        LandscapeTile t = game.LandscapeTiles[id];
                        if (!newregion.TileIds.Contains(id)) newregion.TileIds.Add(id);
                        for (int fi = 0; fi < 5; fi++)
                        {
                            // Every field of every tile in the old region is renamed, so no tile
                            // keeps the removed id.
                            if (t.RegionIds[fi] == region.Id) t.RegionIds[fi] = newregion.Id;
                        }
                    }
                    for (int i = 0; i < region.LandscapeObjects.Length; i++)
                    {
                        newregion.LandscapeObjects[i] += region.LandscapeObjects[i];
                    }
                    // Example: if the neighbour's region has 2 open edges left and this field's
                    // region has 3, the surviving region ends with 5.
                    newregion.OpenEdges += region.OpenEdges;
                    player.Regions.Remove(region.Id);
                    // The remaining steps work on the surviving region.
                    region = newregion;
                }

                int prevfield = startIndex - 1;
                if (prevfield < 0) prevfield += 4;
                int nextfield = startIndex + 1;
                if (nextfield > 3) nextfield -= 4;

                bool hadAdjacentfield = false;
                // Unlike CheckAndAddMissingRegion, same-type fields are overwritten without a
                // check and add no open edges.
                if (tile.LandscapeTypes[prevfield] == region.LandscapeType)
                {
                    tile.RegionIds[prevfield] = region.Id;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[nextfield] == region.LandscapeType)
                {
                    tile.RegionIds[nextfield] = region.Id;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[(int)Position.Center] == region.LandscapeType)
                {
                    tile.RegionIds[(int)Position.Center] = region.Id;
                    hadAdjacentfield = true;
                }

                if (hadAdjacentfield)
                {
                    int oppositefield = startIndex + 2;
                    if (oppositefield > 3) oppositefield -= 4;
                    if (tile.LandscapeTypes[oppositefield] == region.LandscapeType)
                        tile.RegionIds[oppositefield] = region.Id;
                }
            }
        }
        /// <summary>
        /// Sets settoid on the field facing position and on connected same-type fields, in the same
        /// way as CheckAndAddMissingRegion, but creates no Region and counts no edges. Orientation
        /// is 0 during the call, so position equals the field index, and it is restored afterwards.
        /// Joining a field that is already set throws.
        /// </summary>
        public static void DoStartingRegions(LandscapeTile tile, Position position, int settoid)
        {
            int savedOrientation = tile.Orientation;
            tile.Orientation = 0;
            if (GetRegionId(tile, position) == -1)
            {
                int regionId = settoid;
                LandscapeType landscapeType = GetLandscapeType(tile, position);

                // With orientation 0 this is just the position value.
                int startIndex = (int)position - tile.Orientation;
                if (startIndex < 0) startIndex += 4;
                tile.RegionIds[startIndex] = regionId;

                int prevfield = startIndex - 1;
                if (prevfield < 0) prevfield += 4;
                int nextfield = startIndex + 1;
                if (nextfield > 3) nextfield -= 4;

                bool hadAdjacentfield = false;
                if (tile.LandscapeTypes[prevfield] == landscapeType)
                {
                    if (tile.RegionIds[prevfield] != -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[prevfield] = regionId;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[nextfield] == landscapeType)
                {
                    if (tile.RegionIds[nextfield] != -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[nextfield] = regionId;
                    hadAdjacentfield = true;
                }
                if (tile.LandscapeTypes[(int)Position.Center] == landscapeType)
                {
                    if (tile.RegionIds[(int)Position.Center] != -1)
                        throw new Exception("Shouldn't get to a point where we have to merge regions here");
                    tile.RegionIds[(int)Position.Center] = regionId;
                    hadAdjacentfield = true;
                }

                if (hadAdjacentfield)
                {
                    int oppositefield = startIndex + 2;
                    if (oppositefield > 3) oppositefield -= 4;
                    if (tile.LandscapeTypes[oppositefield] == landscapeType)
                    {
                        if (tile.RegionIds[oppositefield] != -1)
                            throw new Exception("Shouldn't get to a point where we have to merge regions here");
                        tile.RegionIds[oppositefield] = regionId;
                    }
                }
            }
            tile.Orientation = savedOrientation;
        }
        /// <summary>
        /// Links the tile and its neighbour through NeighborIds in both directions. It then marks
        /// the tile ConnectedToCastle if the neighbour is connected, both facing sides carry a road
        /// and a road search from the neighbour reaches a castle tile. The flag is never cleared
        /// here, and neighborindex must lie inside player.Tiles.
        /// </summary>
        public static void CheckCastleConnection(Player player, Game game, int neighborindex, Position neighborpos, LandscapeTile tile)
        {
            if (player.Tiles[neighborindex] != 255)
            {
                Position opposite = GetOppositePosition(neighborpos);
                LandscapeTile neighbor = game.LandscapeTiles[player.Tiles[neighborindex]];
                neighbor.NeighborIds[(int)opposite] = tile.Id;
                tile.NeighborIds[(int)neighborpos] = neighbor.Id;

                if (neighbor.ConnectedToCastle)
                {
                    if (GetRoadConnection(neighbor, opposite) && GetRoadConnection(tile, neighborpos))
                    {
                        // The search starts at the neighbour, entering from its side that faces
                        // this tile, with a fresh visited list.
                        if (ConnectedToCastleFrom(neighbor, player, game, opposite, new List<CastleRoadConnection>()))
                        {
                            tile.ConnectedToCastle = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tests again each committed, not yet connected neighbour of a connected tile; a neighbour
        /// that becomes connected is handled the same way, so connection spreads along roads.
        /// Recursion enters only tiles that just turned connected, so each is entered at most once.
        /// Whisky income from tiles reached this way is added only when NetworkGameInfos exists
        /// with Version above 6.
        /// </summary>
        private static void PropagateRoad(Player player, Game game, LandscapeTile tile, IIXSMessageManager messageManager)
        {
            int placement = (tile.Coordinate.Y * 37) + tile.Coordinate.X;
            int placementLeft = (tile.Coordinate.Y * 37) + tile.Coordinate.X - 1;
            int placementRight = (tile.Coordinate.Y * 37) + tile.Coordinate.X + 1;
            int placementTop = ((tile.Coordinate.Y - 1) * 37) + tile.Coordinate.X;
            int placementBottom = ((tile.Coordinate.Y + 1) * 37) + tile.Coordinate.X;

            if (placementLeft > 0 && placementLeft < player.Tiles.Length && player.Tiles[placementLeft] != 255 && !game.LandscapeTiles[player.Tiles[placementLeft]].ConnectedToCastle)
            {
                // The neighbour is the tile under test, and this tile's cell is its right-hand
                // neighbour, hence Position.Right.
                CheckCastleConnection(player, game, placement, Position.Right, game.LandscapeTiles[player.Tiles[placementLeft]]);
                if (game.LandscapeTiles[player.Tiles[placementLeft]].ConnectedToCastle)
                {
                    messageManager.DisplayTileConnectedByRoadToCastle(player.Id, tile.Id, tile.Coordinate.X, tile.Coordinate.Y);
                    PropagateRoad(player, game, game.LandscapeTiles[player.Tiles[placementLeft]], messageManager);
                    if (game.NetworkGameInfos != null && game.NetworkGameInfos.Version > 6)
                    {
                        int whisky = game.LandscapeTiles[player.Tiles[placementLeft]].GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (whisky > 0 && !player.WhiskyTiles.Contains(game.LandscapeTiles[player.Tiles[placementLeft]].Id))
                        {
                            player.WhiskyIncome += whisky;
                            player.WhiskyTiles.Add(game.LandscapeTiles[player.Tiles[placementLeft]].Id);
                            messageManager.DisplayPlayerIncomeIncreased(player.Id, whisky, player.WhiskyIncome);
                        }
                    }
                }
            }

            if (placementRight > 0 && placementRight < player.Tiles.Length && player.Tiles[placementRight] != 255 && !game.LandscapeTiles[player.Tiles[placementRight]].ConnectedToCastle)
            {
                CheckCastleConnection(player, game, placement, Position.Left, game.LandscapeTiles[player.Tiles[placementRight]]);
                if (game.LandscapeTiles[player.Tiles[placementRight]].ConnectedToCastle)
                {
                    PropagateRoad(player, game, game.LandscapeTiles[player.Tiles[placementRight]], messageManager);
                    if (game.NetworkGameInfos != null && game.NetworkGameInfos.Version > 6)
                    {
                        int whisky = game.LandscapeTiles[player.Tiles[placementRight]].GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (whisky > 0 && !player.WhiskyTiles.Contains(game.LandscapeTiles[player.Tiles[placementRight]].Id))
                        {
                            player.WhiskyIncome += whisky;
                            player.WhiskyTiles.Add(game.LandscapeTiles[player.Tiles[placementRight]].Id);
                            messageManager.DisplayPlayerIncomeIncreased(player.Id, whisky, player.WhiskyIncome);
                        }
                    }
                }
            }

            if (placementTop > 0 && placementTop < player.Tiles.Length && player.Tiles[placementTop] != 255 && !game.LandscapeTiles[player.Tiles[placementTop]].ConnectedToCastle)
            {
                CheckCastleConnection(player, game, placement, Position.Bottom, game.LandscapeTiles[player.Tiles[placementTop]]);
                if (game.LandscapeTiles[player.Tiles[placementTop]].ConnectedToCastle)
                {
                    PropagateRoad(player, game, game.LandscapeTiles[player.Tiles[placementTop]], messageManager);
                    if (game.NetworkGameInfos != null && game.NetworkGameInfos.Version > 6)
                    {
                        int whisky = game.LandscapeTiles[player.Tiles[placementTop]].GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (whisky > 0 && !player.WhiskyTiles.Contains(game.LandscapeTiles[player.Tiles[placementTop]].Id))
                        {
                            player.WhiskyIncome += whisky;
                            player.WhiskyTiles.Add(game.LandscapeTiles[player.Tiles[placementTop]].Id);
                            messageManager.DisplayPlayerIncomeIncreased(player.Id, whisky, player.WhiskyIncome);
                        }
                    }
                }
            }

            if (placementBottom > 0 && placementBottom < player.Tiles.Length && player.Tiles[placementBottom] != 255 && !game.LandscapeTiles[player.Tiles[placementBottom]].ConnectedToCastle)
            {
                CheckCastleConnection(player, game, placement, Position.Top, game.LandscapeTiles[player.Tiles[placementBottom]]);
                if (game.LandscapeTiles[player.Tiles[placementBottom]].ConnectedToCastle)
                {
                    PropagateRoad(player, game, game.LandscapeTiles[player.Tiles[placementBottom]], messageManager);
                    if (game.NetworkGameInfos != null && game.NetworkGameInfos.Version > 6)
                    {
                        int whisky = game.LandscapeTiles[player.Tiles[placementBottom]].GetAllLandscapeObjects(LandscapeObjectType.Whisky);
                        if (whisky > 0 && !player.WhiskyTiles.Contains(game.LandscapeTiles[player.Tiles[placementBottom]].Id))
                        {
                            player.WhiskyIncome += whisky;
                            player.WhiskyTiles.Add(game.LandscapeTiles[player.Tiles[placementBottom]].Id);
                            messageManager.DisplayPlayerIncomeIncreased(player.Id, whisky, player.WhiskyIncome);
                        }
                    }
                }
            }

            // The tile itself is reported once all four sides are done.
            if (tile.ConnectedToCastle)
            {
                messageManager.DisplayTileConnectedByRoadToCastle(player.Id, tile.Id, tile.Coordinate.X, tile.Coordinate.Y);
            }
        }
        /// <summary>
        /// Only the four sides have an opposite; any other value throws.
        /// </summary>
        public static Position GetOppositePosition(Position frompos)
        {
            switch (frompos)
            {
                case Position.Left: return Position.Right;
                case Position.Right: return Position.Left;
                case Position.Top: return Position.Bottom;
                case Position.Bottom: return Position.Top;
                default: throw new Exception("Cant find the opposite position to " + frompos);
            }
        }
        /// <summary>
        /// Reads the landscape type on a board side after rotation, where field = position -
        /// orientation, wrapped into 0 to 3. Example: position value 0 with orientation 1 gives
        /// field 3.
        /// </summary>
        public static LandscapeType GetLandscapeType(LandscapeTile tile, Position position)
        {
            int index = (int)position - tile.Orientation;
            if (index < 0) index += 4;
            return tile.LandscapeTypes[index];
        }
        /// <summary>
        /// Fields 0 to 4 are tested, so the centre field is included; the rotation does not change
        /// which types a tile holds.
        /// </summary>
        public static bool HasLandscapeType(LandscapeTile tile, LandscapeType type)
        {
            for (int i = 0; i < 5; i++)
            {
                if (tile.LandscapeTypes[i] == type)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Same mapping as GetLandscapeType, returning that field's region id; -1 means no region
        /// has been set yet.
        /// </summary>
        public static int GetRegionId(LandscapeTile tile, Position position)
        {
            int index = (int)position - tile.Orientation;
            if (index < 0) index += 4;
            return tile.RegionIds[index];
        }
        /// <summary>
        /// Checks only the diagonal entries Roads[i][i], which GetRoadConnection treats as a road
        /// reaching side field i.
        /// </summary>
        public static bool HasAnyRoads(LandscapeTile tile)
        {
            return tile.Roads[0][0] || tile.Roads[1][1] || tile.Roads[2][2] || tile.Roads[3][3];
        }
        /// <summary>
        /// Checks committed neighbours only: true if any of the four neighbour cells holds a
        /// connected tile and this tile, at its current orientation, has a road on the side facing
        /// it. The neighbour's own road is not checked. The cells location±1 and ±37 are read
        /// without a range check, so location must be at least 37 and below player.Tiles.Length -
        /// 37.
        /// </summary>
        public static bool WillConnectToCastle(Game game,Player player, int location,LandscapeTile tile)
        {
            int neighborTileId = player.Tiles[location - 37];
            // (4 - orientation) & 3 is the field index facing the top. Example: orientation 1
            // gives 3, and left, bottom and right use 5, 6 and 7 in the same way.
            int field = ((4 - tile.Orientation) & 3);
            if (neighborTileId != 255 && game.LandscapeTiles[neighborTileId].ConnectedToCastle && tile.Roads[field][field]) return true;
            neighborTileId = player.Tiles[location - 1];
            field = ((5 - tile.Orientation) & 3);
            if (neighborTileId != 255 && game.LandscapeTiles[neighborTileId].ConnectedToCastle && tile.Roads[field][field]) return true;
            neighborTileId = player.Tiles[location + 1];
            field = ((7 - tile.Orientation) & 3);
            if (neighborTileId != 255 && game.LandscapeTiles[neighborTileId].ConnectedToCastle && tile.Roads[field][field]) return true;
            neighborTileId = player.Tiles[location + 37];
            field = ((6 - tile.Orientation) & 3);
            if (neighborTileId != 255 && game.LandscapeTiles[neighborTileId].ConnectedToCastle && tile.Roads[field][field]) return true;
            return false;
        }
        /// <summary>
        /// True when the rotated side field has a road to its own edge, using the same mapping as
        /// GetLandscapeType.
        /// </summary>
        public static bool GetRoadConnection(LandscapeTile tile, Position position)
        {
            int index = (int)position - tile.Orientation;
            if (index < 0) index += 4;
            return tile.Roads[index][index];
        }
        /// <summary>
        /// Depth-first search along roads from a tile entered at position; it succeeds on reaching
        /// a tile with id 74 to 78. For each step i it follows a road from the entry field to field
        /// index+i, leaves through board side position+i and continues into that neighbour from the
        /// opposite side. visited is shared by the whole search.
        /// </summary>
        public static bool ConnectedToCastleFrom(LandscapeTile tile, Player player, Game game, Position position, List<CastleRoadConnection> visited)
        {
            if (tile.Id >= 74 && tile.Id <= 78) return true;
            int index = (int)position - tile.Orientation;
            if (index < 0) index += 4;
            // Example: entry position value 1 on a tile with orientation 1 gives entry field 0;
            // step i=1 checks Roads[0][1] and leaves through side 2.
            for (int i = 0; i < 4; i++)
            {
                int newindex = index + i;
                if (newindex > 3) newindex -= 4;
                int checkposition = (int)position + i;
                if (checkposition > 3) checkposition -= 4;
                // Step 0 uses Roads[index][index], so the road back out through the entry side is
                // tried too and can lead to the previous tile; visited ends that loop.
                if (tile.Roads[index][newindex])
                {
                    // A repeated tile and side pair ends this whole call with false, so the
                    // remaining steps for this tile are not tried.
                    foreach (CastleRoadConnection c in visited)
                        if (c.TileId == tile.Id && c.Checkposition == checkposition)
                            return false; //Detects that we have been here before
                    visited.Add(new CastleRoadConnection { Checkposition = checkposition, TileId = tile.Id }); //Add this road to our way
                    int nextfield = GetNeighborFieldID(tile, player, (Position)checkposition);
                    // 255 means the neighbour cell is empty or off the board, so that road ends
                    // here.
                    if (nextfield != 255)
                    {
                        if (ConnectedToCastleFrom(game.LandscapeTiles[nextfield], player, game, GetOppositePosition((Position)checkposition), visited))
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the value in player.Tiles next to the tile on the given side, a tile id or 255,
        /// and 255 also when the index falls outside the array. It reads tile.Coordinate, so the
        /// tile must already have one.
        /// </summary>
        public static int GetNeighborFieldID(LandscapeTile tile, Player player, Position position)
        {
            switch (position)
            {
                case Position.Top:
                    int placementTop = ((tile.Coordinate.Y - 1) * 37) + tile.Coordinate.X;
                    if (placementTop < 0 || placementTop >= player.Tiles.Length) return 255;
                    return player.Tiles[placementTop];
                case Position.Left:
                    int placementLeft = (tile.Coordinate.Y * 37) + tile.Coordinate.X - 1;
                    if (placementLeft < 0 || placementLeft >= player.Tiles.Length) return 255;
                    return player.Tiles[placementLeft];
                case Position.Bottom:
                    int placementBottom = ((tile.Coordinate.Y + 1) * 37) + tile.Coordinate.X;
                    if (placementBottom < 0 || placementBottom >= player.Tiles.Length) return 255;
                    return player.Tiles[placementBottom];
                case Position.Right:
                    int placementRight = (tile.Coordinate.Y * 37) + tile.Coordinate.X + 1;
                    if (placementRight < 0 || placementRight >= player.Tiles.Length) return 255;
                    return player.Tiles[placementRight];
                default: throw new Exception("Should not reach here");
            }
        }
    }
}
