/*
 * Action typed IncomePhase holding an OldGolds map from player Guid to int, which is null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class IncomePhaseAction : IXSActionBase
	{
		public Dictionary<Guid, int> OldGolds { get; set; }

		public IncomePhaseAction()
		{
			Type = ActionType.IncomePhase;
		}
	}
}
