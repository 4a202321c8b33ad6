/*
 * Action whose constructor sets Type to ScoringPhase; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class ScoringPhaseAction : IXSActionBase
	{
		public ScoringPhaseAction()
		{
			Type = ActionType.ScoringPhase;
		}
	}
}
