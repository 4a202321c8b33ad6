/*
 * Action typed EarnScoreForVerticalLines, carrying one float OldScore beyond the base fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScoreForVerticalLinesAction : IXSActionBase
	{
		public float OldScore { get; set; }

		public EarnScoreForVerticalLinesAction()
		{
			Type = ActionType.EarnScoreForVerticalLines;
		}
	}
}
