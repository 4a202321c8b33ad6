/*
 * Sends a player's end-turn request to the game logic for the current game, passing
 * MessageManager.Instance as the message manager. The promise resolves as soon as RequestEndTurn
 * returns and is rejected with any exception it throws. It does not wait for any display work.
 */
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;
namespace Assets.Scripts.Commands.Display
{
    public class DisplayRequestEndTurnCommand : ICommand

    {
        Guid playerId;
        public DisplayRequestEndTurnCommand(Guid pId)
        {
            this.playerId = pId;
        }
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var game = GameHolder.Instance.GetCurrentGameData().Data;
                GameLogicController.RequestEndTurn(game, this.playerId, MessageManager.Instance);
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
