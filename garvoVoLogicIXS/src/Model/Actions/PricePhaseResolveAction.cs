/*
 * Action typed PricePhaseResolve holding an OldGolds per-player map and a RemovedTiles list, both
 * null until assigned.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class PricePhaseResolveAction : IXSActionBase
	{
		public Dictionary<Guid, int> OldGolds { get; set; }  
		public List<int> RemovedTiles { get; set; }

		public PricePhaseResolveAction()
		{
			Type = ActionType.PricePhaseResolve;
		}
	}
}
