/*
 * Serializable price-setting signal for one player. Prices stores the caller's list reference, so
 * later changes to that list show through.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.IXS.Messages.Signals {
	[Serializable]
	public class RequestSetPriceSignal : garvoVoBaseSignal<RequestSetPriceSignal> {

		public Guid PlayerId{ get; set; }

		public List<int> Prices{ get; set; }

		public RequestSetPriceSignal() {}

		public RequestSetPriceSignal(Guid gameId, Guid playerId, List<int> prices)
		{
			GameId = gameId;
			PlayerId = playerId;
			Prices = prices;
		}
	}
}
