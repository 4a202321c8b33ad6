/*
 * Action whose constructor sets Type to EarnScorePerRowAndColumnWithBroch; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerRowAndColumnWithBrochAction : IXSActionBase
	{
		public EarnScorePerRowAndColumnWithBrochAction()
		{
			Type = ActionType.EarnScorePerRowAndColumnWithBroch;
		}
	}
}
