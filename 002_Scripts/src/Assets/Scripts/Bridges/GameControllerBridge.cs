using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.IXS.Model;
using System;


namespace Assets.Scripts.Bridges
{
    public static class GameControllerBridge
    {

        /// <summary>
        /// The cast selects the base class StartGame implementation for this game model.
        /// </summary>
        public static void StartGame(Game game, IMessageManagerBase mm)
        {
            ((GameLogicControllerBase<Game, Player, Statistics>)new garvoVo.Logic.IXS.Controller.GameLogicController()).StartGame(game, mm);
        }

        public static void Surrender(Game data, Guid surrenderid, MessageManager instance)
        {
            // The message manager must implement IIXSMessageManager or the cast throws.
            garvoVo.Logic.IXS.Controller.GameLogicController.Surrender(data, surrenderid, (garvoVo.Logic.IXS.Model.IIXSMessageManager)instance);
        }

        public static void AiTakeOver(Game data, Guid takeOverId, MessageManager instance)
        {
            garvoVo.Logic.IXS.Controller.GameLogicController.AITakeOver(data, takeOverId, (garvoVo.Logic.IXS.Model.IIXSMessageManager)instance);
        }

        public static void RequestEndTurn(Game data, Guid msgPlayerId)
        {
            // Uses a dummy message manager, so no messages from ending the turn reach this
            // client's manager.
            garvoVo.Logic.IXS.Controller.GameLogicController.RequestEndTurn(data, msgPlayerId, new garvoVo.Logic.IXS.Model.IXSDummyMessageManager());
        }
    }
}
