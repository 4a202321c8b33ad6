// Replacement of the maker's shared base logic (garvoVo.BaseLogic.garvoVoMessaging and
// garvoVo.Logic.Base.garvoVoMessaging): the message and signal bases and the stream messages a
// recorded game holds. Small working replacement written from its callers; only the called members.
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>A message of a game's recorded stream.</summary>
    [Serializable]
    public abstract class garvoVoMessageBase
    {
        public abstract string MessageType { get; set; }
        public abstract Guid GameId { get; set; }
        public abstract Guid MessageID { get; set; }

        public virtual string MessageAsText()
        {
            return MessageType;
        }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>Replays a recorded stream on a game.</summary>
    public interface IReloadMessageManager
    {
        void HandleMessage(object concreteStreamMessage);
        void SetGame(IBaseGameBase game);
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Messages
{
    using garvoVo.Logic.Base.garvoVoMessaging;

    [Serializable]
    public class NotifyEndTurnMessage : garvoVoMessageBase
    {
        public NotifyEndTurnMessage() { MessageType = typeof(NotifyEndTurnMessage).ToString(); }
        public NotifyEndTurnMessage(Guid playerId) : this() { PlayerId = playerId; }
        public Guid PlayerId { get; set; }
        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }
    }

    [Serializable]
    public class NotifyAiTakeOverMessage : garvoVoMessageBase
    {
        public NotifyAiTakeOverMessage() { MessageType = typeof(NotifyAiTakeOverMessage).ToString(); }
        public NotifyAiTakeOverMessage(Guid playerId) : this() { PlayerId = playerId; }
        public Guid PlayerId { get; set; }
        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }
    }

    [Serializable]
    public class NotifySurrenderActionStreamMessage : garvoVoMessageBase
    {
        public NotifySurrenderActionStreamMessage() { MessageType = typeof(NotifySurrenderActionStreamMessage).ToString(); }
        public NotifySurrenderActionStreamMessage(Guid surrenderId) : this() { SurrenderId = surrenderId; }
        public Guid SurrenderId { get; set; }
        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals
{
    /// <summary>A request a client sends to a game's server.</summary>
    [Serializable]
    public class garvoVoBaseSignal<T> where T : garvoVoBaseSignal<T>
    {
        public Guid GameId { get; set; }
    }
}
