/*
 * Serializable purchase signal with buyer, seller and piece id. Its full constructor sets the
 * inherited GameId too, and the empty constructor leaves all fields at defaults.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.IXS.Messages.Signals {
	[Serializable]
	public class RequestPurchaseSignal : garvoVoBaseSignal<RequestPurchaseSignal> {

		public Guid BuyingplayerId { get; set; }
		public Guid FromplayerId { get; set; }
		public int PieceId { get; set; }

		public RequestPurchaseSignal() {}

		public RequestPurchaseSignal(Guid gameId, Guid buyingplayerId, Guid fromplayerId, int pieceId)
		{
			GameId = gameId;
			BuyingplayerId = buyingplayerId;
			FromplayerId = fromplayerId;
			PieceId = pieceId;
		}
	}
}
