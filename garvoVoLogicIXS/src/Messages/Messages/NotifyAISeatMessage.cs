using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.IXS.Messages.Messages {
	/// <summary>
	/// Recorded seat that the server's AI plays from the start; replay marks it as AI, and it is no
	/// drop-out.
	/// </summary>
	[Serializable]
	public class NotifyAISeatMessage : garvoVoMessageBase {
		public NotifyAISeatMessage() {
			MessageType = typeof(NotifyAISeatMessage).ToString();
		}

		public NotifyAISeatMessage(Guid playerId) : this() {
			PlayerId = playerId;
		}

		public Guid PlayerId { get; set; }
		public override string MessageType { get; set; }
		public override Guid GameId { get; set; }
		public override Guid MessageID { get; set; }
	}
}
