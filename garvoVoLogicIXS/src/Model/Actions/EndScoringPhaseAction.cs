/*
 * Action whose constructor sets Type to EndScoringPhase; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EndScoringPhaseAction : IXSActionBase
	{
		public EndScoringPhaseAction()
		{
			Type = ActionType.EndScoringPhase;
		}
	}
}
