/*
 * Action typed PurchasingPhaseResolve holding three maps from player Guid to an int list:
 * available tiles, tiles to place and tile prices. All three are null until set.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class PurchasingPhaseResolveAction : IXSActionBase
	{
		public Dictionary<Guid, List<int>> OldAvailableTiles { get; set; }  
		public Dictionary<Guid, List<int>> OldTilesToPlace { get; set; }
		public Dictionary<Guid, List<int>> OldTilePrices { get; set; }

		public PurchasingPhaseResolveAction()
		{
			Type = ActionType.PurchasingPhaseResolve;
		}
	}
}
