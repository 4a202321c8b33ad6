/*
 * Serializable purchase request naming the buying player, the player sold from and a tile index.
 * ReloadMessageManager dispatches it to RequestPurchase in that argument order. Both constructors
 * set MessageType to the full type name; GameId and MessageID stay unset.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.IXS.Messages.Messages {
	[Serializable]
	public class RequestPurchaseMessage : garvoVoMessageBase {
		public RequestPurchaseMessage() {
			MessageType = typeof(RequestPurchaseMessage).ToString();
		}

		public RequestPurchaseMessage(Guid playerId, Guid fromPlayer, int tileIndex) {
			MessageType = typeof(RequestPurchaseMessage).ToString();

			PlayerId = playerId;
			FromPlayer = fromPlayer;
			TileIndex = tileIndex;
		}

		public Guid PlayerId { get; set; }

		public Guid FromPlayer { get; set; }

		public int TileIndex { get; set; }
		public override string MessageType { get; set; }
		public override Guid GameId { get; set; }
		public override Guid MessageID { get; set; }

		public override string MessageAsText() {
            throw new NotImplementedException();
        }
    }
}
