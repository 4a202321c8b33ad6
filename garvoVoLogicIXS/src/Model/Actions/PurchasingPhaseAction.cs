/*
 * Action typed PurchasingPhase carrying the seller, tile index and an OldPrice, the purchase
 * fields plus a price.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class PurchasingPhaseAction : IXSActionBase
	{
		public PurchasingPhaseAction()
		{
			Type = ActionType.PurchasingPhase;
		}

		public Guid FromPlayer { get; set; }
		public int TileIndex { get; set; }
		public int OldPrice { get; set; }
	}
}
