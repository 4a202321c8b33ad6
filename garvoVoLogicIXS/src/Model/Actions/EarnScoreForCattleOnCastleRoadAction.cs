/*
 * Action typed EarnScoreForCattleOnCastleRoad, carrying one float OldScore beyond the base fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScoreForCattleOnCastleRoadAction : IXSActionBase
	{
		public float OldScore { get; set; }
		
		public EarnScoreForCattleOnCastleRoadAction()
		{
			Type = ActionType.EarnScoreForCattleOnCastleRoad;
		}
	}
}
