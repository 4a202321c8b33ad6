/*
 * Internal action typed EvaluateScoringCard that keeps a RoundScoring in ScoringCard.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	internal class EvaluateScoringCardAction : IXSActionBase
	{
		public EvaluateScoringCardAction()
		{
			Type = ActionType.EvaluateScoringCard;
		}
		public RoundScoring ScoringCard { get; set; }
	}
}
