// Replacement of the maker's shared base logic (garvoVo.BaseLogic.BaseController): the game
// controller base that the server loads a game's rules through, and the turn clock. Small working
// replacement written from its callers; only the called members.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Tools;

namespace garvoVo.BaseLogic.BaseController
{
    /// <summary>Marker of every message manager a game's rules report to.</summary>
    public interface IMessageManagerBase
    {
    }

    /// <summary>The hooks a server calls on a game's rules.</summary>
    public abstract class GameLogicControllerBase<TGame, TPlayer, TStats>
    {
        public abstract TGame CreateNewGame(CustomGameDescription gd);
        public abstract IAdditionalGameData GetAdditionalGameData(TGame game);
        public abstract Dictionary<Guid, int> GetCurrentGamePosition(TGame game);
        public abstract void SetCasualAIPlayers<TMessageManager>(TGame game, List<Guid> ais, TMessageManager mm);
        public abstract void StartGame(TGame game, IMessageManagerBase messageManager);
        public abstract void RunServerAI<TMessageManager>(TGame game, TMessageManager mm, IBaseAi ai);
        public abstract IBaseAi CreateServerAI(TGame game);
        public abstract TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(TGame game, Guid garvoVoAccountId, TMessageManager msgman);
        public abstract void ServerEndTurn<TMessageManager>(TGame game, Guid playerId, TMessageManager messageManager);
    }

    /// <summary>
    /// Turn clock: a player's due time starts when input is asked of them, and what is left of
    /// their turn time is kept as their quota when the input arrives.
    /// </summary>
    public static class TurnTimeHelper
    {
        public static void SetPlayerDueTime(IBaseGameBase game, Guid playerId)
        {
            var infos = game.MetaGameInfos;
            var quota = infos.PlayerTurnTimeQuotas.TryGetValue(playerId, out var left) ? left : infos.TimeForTurn;
            infos.PlayerDueTimes[playerId] = DateTime.UtcNow + quota;
        }

        public static void SetPlayerTimeQuota(IBaseGameBase game, Guid playerId)
        {
            var infos = game.MetaGameInfos;
            var left = infos.PlayerDueTimes.TryGetValue(playerId, out var due) ? due - DateTime.UtcNow : infos.TimeForTurn;
            infos.PlayerTurnTimeQuotas[playerId] = left < TimeSpan.Zero ? TimeSpan.Zero : left;
        }
    }
}
