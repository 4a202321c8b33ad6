/*
 * Action typed EarnScorePerSquaresOnMap with an integer Score and a float OldScore.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerSquaresOnMapAction : IXSActionBase
	{
		public int Score { get; set; }
		public float OldScore { get; set; }
		
		public EarnScorePerSquaresOnMapAction()
		{
			Type = ActionType.EarnScorePerSquaresOnMap;
		}
	}
}
