/*
 * Action whose constructor sets Type to IncreaseScoreIncome; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class IncreaseScoreIncomeAction : IXSActionBase
	{
		public IncreaseScoreIncomeAction()
		{
			Type = ActionType.IncreaseScoreIncome;
		}
	}
}
