/*
 * Action typed EarnScoreForMostRessources that holds a resource type, integer FirstScore and
 * SecondScore, and a float OldScore.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScoreForMostRessourcesAction : IXSActionBase
	{
		public LandscapeObjectType RessourceType { get; set; }
		public int FirstScore { get; set; }
		public int SecondScore { get; set; }
		public float OldScore { get; set; }
		
		public EarnScoreForMostRessourcesAction()
		{
			Type = ActionType.EarnScoreForMostRessources;
		}
	}
}
