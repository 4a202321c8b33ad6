/*
 * Wraps laying one placed tile as a command. The player's map is switched to first, then the tile
 * is placed on it, and the promise resolves only after both steps finish. A failure thrown while
 * starting rejects the promise.
 */
using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// A placed tile is laid on its player's map; resolves when it lies there.
    /// </summary>
    public class DisplayPlacedTileCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int TileId { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public int Orientation { get; set; }

        public DisplayPlacedTileCommand(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            this.PlayerId = playerId;
            this.TileId = tileId;
            this.XPos = xPos;
            this.YPos = yPos;
            this.Orientation = orientation;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var player = GameHolder.Instance.GetCurrentGameData().Data.Players[PlayerId];
                // The placement waits for the map switch, so the tile grows in on the visible map.
                // PlaceTile resolves at once if that tile already lies on the map, so repeating
                // the command adds nothing.
                MapController.Instance.SwitchAnimation(player, "construction").Done(() =>
                    MapController.Instance.PlaceTile(PlayerId, TileId, XPos, YPos, Orientation, false).Done(() => def.Resolve()));
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
