/*
 * Forwards game start, surrender, AI takeover and end-turn requests to GameLogicController,
 * passing the game data and message manager through unchanged; the class holds no state of its
 * own.
 */
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.IXS.Model;
using System;


namespace Assets.Scripts.Bridges
{
    public static class GameControllerBridge
    {

        public static void StartGame(Game game, IMessageManagerBase mm)
        {
            // StartGame is called on a new controller instance built for each call, while the
            // other three requests use static members.
            new garvoVo.Logic.IXS.Controller.GameLogicController().StartGame(game, mm);
        }

        public static void Surrender(Game data, Guid surrenderid, MessageManager instance)
        {
            garvoVo.Logic.IXS.Controller.GameLogicController.Surrender(data, surrenderid, instance);
        }

        public static void AiTakeOver(Game data, Guid takeOverId, MessageManager instance)
        {
            garvoVo.Logic.IXS.Controller.GameLogicController.AITakeOver(data, takeOverId, instance);
        }

        public static void RequestEndTurn(Game data, Guid msgPlayerId)
        {
            // Uses a dummy message manager, so no messages from ending the turn reach this
            // client's manager.
            garvoVo.Logic.IXS.Controller.GameLogicController.RequestEndTurn(data, msgPlayerId, new IXSDummyMessageManager());
        }
    }
}
