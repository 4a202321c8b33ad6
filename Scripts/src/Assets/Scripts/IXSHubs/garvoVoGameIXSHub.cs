/*
 * Client proxy for the game hub that adds an EndTurn call, sent through the SignalR hub runner and
 * answered with a command reply signal.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.IXS.Model;
using Promises;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoLibs.Net.SignalRHubs;

namespace Assets.Scripts.IXSHubs
{
    /// <summary>
    /// Client proxy for the game hub, registered under the name "garvoVoGameIXSHub".
    /// </summary>
    public class garvoVoGameIXSHub : GameHubBase<GameReplySignal<Game>, MyGamesReplySignal<Game>, IXSAdditionalData>
    {
        public garvoVoGameIXSHub() : base("garvoVoGameIXSHub")
        {

        }

        public Promise<GameCommandReplySignal> EndTurn(EndTurnSignal signal)
        {
            // Each call tags the request with a fresh Guid, and the two false flags are passed to
            // the runner unchanged.
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, EndTurnSignal>(
                this,
                "EndTurn",
                signal, Guid.NewGuid(), false, false);
        }
    }
}
