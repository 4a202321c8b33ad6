// Replacement of the maker's shared base logic (garvoVo.BaseLogic.BaseModel): the game
// description and meta data every game carries. Small working replacement written from its
// callers; only the called members.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.BaseLogic.BaseModel
{
    public enum GameType
    {
        SinglePlayerHotseat,
        PlayByMail,
        MultiplayerAsynchrounous,
        MultiplayerSynchrounous,
        Replay
    }

    /// <summary>A game as the base logic knows it.</summary>
    public interface IBaseGameBase
    {
        Guid Id { get; }
        MetaGameInfos MetaGameInfos { get; }
        NetworkGameInfos NetworkGameInfos { get; set; }
    }

    public interface IGameStatistics
    {
    }

    /// <summary>Marker of a game's own creation data.</summary>
    public interface IAdditionalGameData
    {
    }

    [Serializable]
    public class CustomGameDescription
    {
        public Guid GameId { get; set; }
        public GameType GameType { get; set; }
        public int TurnTimeInMinutes { get; set; }
        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
    }

    [Serializable]
    public class MetaGameInfos
    {
        public GameType GameType { get; set; }
        public TimeSpan TimeForTurn { get; set; }
        public DateTime GameStartDate { get; set; }
        public DateTime NextTurnDueTime { get; set; }
        public Dictionary<Guid, DateTime> PlayerDueTimes { get; set; } = new Dictionary<Guid, DateTime>();
        public Dictionary<Guid, TimeSpan> PlayerTurnTimeQuotas { get; set; } = new Dictionary<Guid, TimeSpan>();
        public bool GameEnded { get; set; }
        public Guid WinnerId { get; set; }
        public Dictionary<Guid, int> PlayerIdRankDictionary { get; set; }

        public MetaGameInfos()
        {
        }

        public MetaGameInfos(MetaGameInfos other)
        {
            GameType = other.GameType;
            TimeForTurn = other.TimeForTurn;
            GameStartDate = other.GameStartDate;
            NextTurnDueTime = other.NextTurnDueTime;
            PlayerDueTimes = new Dictionary<Guid, DateTime>(other.PlayerDueTimes);
            PlayerTurnTimeQuotas = new Dictionary<Guid, TimeSpan>(other.PlayerTurnTimeQuotas);
            GameEnded = other.GameEnded;
            WinnerId = other.WinnerId;
            PlayerIdRankDictionary = other.PlayerIdRankDictionary == null ? null : new Dictionary<Guid, int>(other.PlayerIdRankDictionary);
        }
    }

    [Serializable]
    public class NetworkGameInfos
    {
        public int Version { get; set; }
        public IAdditionalGameData AdditionalGameData { get; set; }
    }
}

namespace garvoVo.BaseLogic.MatchMaking
{
    [Serializable]
    public class PlayerIdNamePic
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }
}

namespace garvoVo.BaseLogic.AI
{
    /// <summary>Marker of a computer opponent.</summary>
    public interface IBaseAi
    {
    }
}
