// Replacement of the maker's client framework (Assets._GarvoVoLibs.Net): the client's proxies of
// the server hubs and the runner that carries their calls. No network is here: a call reaches
// whatever server answers through garvoVoSignalRHubRunner.Server (the game server stand-in plugs
// in there); with none plugged in, the call's promise is rejected. Small working replacement
// written from its callers; only the called members.
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.Profile;
using Promises;

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>A client proxy of one server hub.</summary>
    public interface IHub
    {
        string HubName { get; }
    }

    public static class garvoVoSignalRHubRunner
    {
        /// <summary>The server: answers (hub name, method, signal) with the reply.</summary>
        public static Func<string, string, object, object> Server;

        public static Promise<TReply> Execute<TReply, TSignal>(IHub hub, string method, TSignal signal, Guid requestId, bool retry, bool silent)
        {
            var def = new Deferred<TReply>();
            try
            {
                if (Server == null) throw new InvalidOperationException("No server for " + hub.HubName + "." + method);
                def.Resolve((TReply)Server(hub.HubName, method, signal));
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
    }

    /// <summary>The server hub of one game type.</summary>
    public class GameHubBase<TGameReply, TMyGamesReply, TAdditional> : IHub
    {
        public GameHubBase(string hubName)
        {
            HubName = hubName;
        }

        public string HubName { get; }

        public Promise<GameCommandReplySignal> ArchiveGame(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, "ArchiveGame", signal, Guid.NewGuid(), false, false);
        }

        public Promise<TGameReply> GetGame(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<TGameReply, GuidSignal>(this, "GetGame", signal, Guid.NewGuid(), false, false);
        }

        public Promise<ReplayReplySignal> GetReplay(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<ReplayReplySignal, GuidSignal>(this, "GetReplay", signal, Guid.NewGuid(), false, false);
        }
    }
}

namespace Assets._GarvoVoLibs.Net
{
    using Assets._GarvoVoLibs.Net.SignalRHubs;

    /// <summary>The hubs every game shares.</summary>
    public static class Net
    {
        public static readonly AchievementsHub Achievements = new AchievementsHub();
        public static readonly SocialHub Social = new SocialHub();
    }

    public class AchievementsHub : IHub
    {
        public string HubName
        {
            get { return "AchievementsHub"; }
        }

        public Promise<MyAchievementsReplySignal> MyAchievementsForGame(EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<MyAchievementsReplySignal, EmptySignal>(this, "MyAchievementsForGame", signal, Guid.NewGuid(), false, false);
        }
    }

    public class SocialHub : IHub
    {
        public string HubName
        {
            get { return "SocialHub"; }
        }

        public Promise<GameCommandReplySignal> RemoveReplayFromAccount(RemoveReplayFromAccountSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RemoveReplayFromAccountSignal>(this, "RemoveReplayFromAccount", signal, Guid.NewGuid(), false, false);
        }
    }
}
