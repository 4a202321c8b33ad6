/*
 * Action whose constructor sets Type to IncreaseGoldIncome; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class IncreaseGoldIncomeAction : IXSActionBase
	{
		public IncreaseGoldIncomeAction()
		{
			Type = ActionType.IncreaseGoldIncome;
		}
	}
}
