// Replacement of the maker's shared base logic, client side: the signals a client sends to the
// game's server and the replies it gets, the achievement records, and the data a replay is built
// from. Small working replacement written from the client scripts' calls; only the called members.
using System;
using System.Collections.Generic;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>A request naming one thing by its id.</summary>
    [Serializable]
    public class GuidSignal : garvoVoBaseSignal<GuidSignal>
    {
        public GuidSignal(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; set; }
    }

    /// <summary>Asks to drop a game's replay from the player's account.</summary>
    [Serializable]
    public class RemoveReplayFromAccountSignal : garvoVoBaseSignal<RemoveReplayFromAccountSignal>
    {
        public RemoveReplayFromAccountSignal(string gameKey, Guid gameId)
        {
            GameKey = gameKey;
            GameId = gameId;
        }

        public string GameKey { get; set; }
    }

    /// <summary>The server's answer to a request for the player's achievements.</summary>
    [Serializable]
    public class MyAchievementsReplySignal
    {
        public garvoVo.BaseLogic.Mechanics.Achievements.AchievementInfo AchievementInfo { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>A player's finished turn, sent to the game's server: the steps (signals of the game) in their order.</summary>
    [Serializable]
    public class EndTurnSignal : garvoVoBaseSignal<EndTurnSignal>
    {
        public Guid PlayerId { get; set; }
        public List<object> Steps { get; set; }
    }

    /// <summary>The server's answer to a game command: the game's recorded stream.</summary>
    [Serializable]
    public class GameCommandReplySignal
    {
        public List<garvoVo.Logic.Base.garvoVoMessaging.garvoVoMessageBase> Messages { get; set; }
    }

    /// <summary>The server's answer carrying one game: its copy for this client and the stream it stands at.</summary>
    [Serializable]
    public class GameReplySignal<TGame>
    {
        public TGame Game { get; set; }
        public List<garvoVo.Logic.Base.garvoVoMessaging.garvoVoMessageBase> Messages { get; set; }
    }

    /// <summary>The server's answer carrying an archived game: what its replay is built from and its recorded stream.</summary>
    [Serializable]
    public class ReplayReplySignal
    {
        public garvoVo.BaseLogic.BaseModel.GameReplayData Data { get; set; }
        public List<garvoVo.Logic.Base.garvoVoMessaging.garvoVoMessageBase> Messages { get; set; }
    }

    /// <summary>The server's answer carrying the player's games.</summary>
    [Serializable]
    public class MyGamesReplySignal<TGame>
    {
    }
}

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>A request without content.</summary>
    [Serializable]
    public class EmptySignal
    {
    }
}

namespace garvoVo.BaseLogic.Mechanics.Achievements
{
    /// <summary>The achievements a player holds, per game key and achievement name.</summary>
    [Serializable]
    public class AchievementInfo
    {
        public Dictionary<string, Dictionary<string, AchievementTuple>> TriggeredAchievements { get; set; } = new Dictionary<string, Dictionary<string, AchievementTuple>>();
    }

    [Serializable]
    public class AchievementTuple
    {
        public bool Unlocked { get; set; }
    }

    /// <summary>What a client offers for unlocking achievements.</summary>
    public interface IClientAchievmentManagerBase
    {
        void UnlockAchievement(Guid userid, string name, bool checkgame);
        void UnlockQueuedAchievements(bool shownotification, bool sendtoservice);
    }
}

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>A recorded game as a replay shows it: its players, their order and its creation data.</summary>
    [Serializable]
    public class GameReplayData
    {
        public Guid GameId { get; set; }
        public int Version { get; set; }
        public List<Guid> PlayerOrder { get; set; }
        public Dictionary<Guid, ReplayPlayerInfo> PlayerDict { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
    }

    [Serializable]
    public class ReplayPlayerInfo
    {
        public string Name { get; set; }
        public string ProfilePic { get; set; }
    }
}
