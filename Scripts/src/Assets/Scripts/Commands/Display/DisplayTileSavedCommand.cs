/*
 * Holds the player id and tile id of a saved tile. Execute resolves its promise immediately
 * without showing anything, so the command only lets the sequence move on. MessageAsString returns
 * an empty string.
 */
using System;
using Promises;
using garvoVo.BaseLogic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayTileSavedCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int TileId { get; set; }


        public DisplayTileSavedCommand(Guid playerId, int tileId)
        {
            this.PlayerId = playerId;
            this.TileId = tileId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                def.Resolve();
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
