/*
 * Action typed ConstructionPhase. Its player Guid list stays null until assigned, because the
 * constructor does not create it.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class ConstructionPhaseAction : IXSActionBase
	{
		public ConstructionPhaseAction()
		{
			Type = ActionType.ConstructionPhase;
		}

		public List<Guid> OldAwaigingInputFromPlayers { get; set; }
	}
}
