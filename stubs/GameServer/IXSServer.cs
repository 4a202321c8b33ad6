// Plain stand-in of the game's server, its IXS part: the message manager through which the IXS
// rules report to the server, recording the game's stream as the library's messages, and the
// server of IXS games.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Model;

namespace garvoVo.Server
{
    /// <summary>The server of IXS games.</summary>
    public class IXSGameServer : GameServer<Game, Player, Statistics, IXSServerMessageManager>
    {
        public IXSGameServer() : base(new GameLogicController(), (from, to) =>
        {
            from.ValueCopy(to);
            to.Copy = false;
        })
        {
        }
    }

    /// <summary>
    /// Shows nothing and asks nobody (the server plays the AI seats by itself); records each request
    /// as the library's message, after applying it when the server's AI sent it.
    /// </summary>
    public class IXSServerMessageManager : IXSDummyMessageManager, IServerMessageManager<Game>
    {
        private Game game;
        private Action<garvoVoMessageBase> record;

        public bool AIActing { get; set; }

        public void Join(Game game, Action<garvoVoMessageBase> record)
        {
            this.game = game;
            this.record = record;
        }

        public void SetAI(Guid playerId)
        {
            game.Players[playerId].IsAI = true;
            record(new NotifyAISeatMessage(playerId));
        }

        public Guid AwaitedAI(bool endTurn)
        {
            var awaited = endTurn ? game.AwaitingEndTurnFromPlayers : game.AwaitingInputFromPlayers;
            return awaited.FirstOrDefault(id => game.Players[id].IsAI);
        }

        public void Surrender(Guid playerId)
        {
            GameLogicController.Surrender(game, playerId, this);
        }

        public override void RequestSetPrice(Guid playerId, List<int> prices)
        {
            if (AIActing) GameLogicController.RequestSetPrice(game, playerId, this, prices);
            record(new RequestSetPriceMessage(playerId, new List<int>(prices)));
        }

        public override void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex)
        {
            if (AIActing) GameLogicController.RequestPurchase(game, playerId, this, fromPlayer, tileIndex);
            record(new RequestPurchaseMessage(playerId, fromPlayer, tileIndex));
        }

        public override void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            if (AIActing) GameLogicController.RequestPlaceTile(game, playerId, this, tileId, xPos, yPos, orientation);
            record(new RequestPlaceTileMessage(playerId, tileId, xPos, yPos, orientation));
        }
    }
}
