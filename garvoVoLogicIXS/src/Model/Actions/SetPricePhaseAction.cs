/*
 * Action whose constructor sets Type to SetPricePhase; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class SetPricePhaseAction : IXSActionBase
	{
		public SetPricePhaseAction()
		{
			Type = ActionType.SetPricePhase;
		}
	}
}
