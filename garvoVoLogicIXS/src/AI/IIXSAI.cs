/*
 * Per-phase entry points an AI player implements: each gets the game, the message manager it
 * answers through and the acting player's id, and construction also gets the tiles to place.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.AI;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Logic.IXS.AI
{
    public interface IIXSAI : IBaseAi
    {
        void DoSetPricePhase(Game game, IIXSMessageManager messageManager, Guid playerId);
        void DoPurchasingPhase(Game game, IIXSMessageManager messageManager, Guid playerId);
        void DoEndTurn(Game game, IIXSMessageManager messageManager, Guid playerId);
        void DoConstructionPhase(Game game, IIXSMessageManager messageManager, Guid playerId, List<int> tilesToPlace);
    }
}
