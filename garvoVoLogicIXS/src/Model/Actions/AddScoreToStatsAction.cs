/*
 * Internal action typed AddScoreToStats, holding a scoring card index and a float OldScore.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	internal class AddScoreToStatsAction : IXSActionBase
	{
		public AddScoreToStatsAction()
		{
			Type = ActionType.AddScoreToStats;
		}

		public int ScoringCardIndex { get; set; }

		public float OldScore { get; set; }
	}
}
