/*
 * Carries one tile placement from the display to the game logic: player, tile id, grid position
 * and orientation. The game logic receives the current game and MessageManager.Instance. The
 * properties are settable, so the values they hold when Execute runs are the ones sent. The
 * promise resolves right after RequestPlaceTile returns, or rejects with its exception.
 */
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;
namespace Assets.Scripts.Commands.Display
{

    public class DisplayRequestPlaceTileCommand : ICommand
    {
        public DisplayRequestPlaceTileCommand(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            PlayerId = playerId;
            TileId = tileId;
            XPos = xPos;
            YPos = yPos;
            Orientation = orientation;
        }

        public Guid PlayerId { get; set; }

        public int TileId { get; set; }

        public int XPos { get; set; }

        public int YPos { get; set; }
        public int Orientation { get; set; }
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {

                var game = GameHolder.Instance.GetCurrentGameData().Data;
                GameLogicController.RequestPlaceTile(game, PlayerId, MessageManager.Instance, TileId, XPos, YPos, Orientation);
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
            return string.Empty;
        }
    }
}
