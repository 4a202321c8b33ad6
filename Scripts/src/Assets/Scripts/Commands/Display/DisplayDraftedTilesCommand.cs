/*
 * Wraps the drafted-tiles display as a command. Its promise resolves once the active local
 * player's hand has spawned, or at once for any other player. A failure thrown while starting the
 * display rejects the promise.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// The shown seat's drafted tiles come into its hand; the other players' tiles stay hidden until
    /// their prices are shown.
    /// </summary>
    public class DisplayDraftedTilesCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public List<int> Tiles { get; set; }

        public DisplayDraftedTilesCommand(Guid playerId, List<int> tiles)
        {
            this.PlayerId = playerId;
            this.Tiles = tiles;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                if (PlayerId == MainGameScreenManager.Instance.ActiveLocalPlayer)
                {
                    // The hand is built from the player's record in the current game. The promise
                    // waits for SpawnTiles to finish, so the next command starts only after the
                    // tiles are in place.
                    TileSlotController.Instance.SpawnTiles(GameHolder.Instance.GetCurrentGameData().Data.Players[PlayerId], false).Done(() => def.Resolve());
                }
                else
                {
                    def.Resolve();
                }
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
