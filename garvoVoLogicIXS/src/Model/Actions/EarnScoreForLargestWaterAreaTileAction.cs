/*
 * Action typed EarnScoreForLargestWaterAreaTile, carrying one float OldScore beyond the base
 * fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScoreForLargestWaterAreaTileAction : IXSActionBase
	{
		public float OldScore { get; set; }
		
		public EarnScoreForLargestWaterAreaTileAction()
		{
			Type = ActionType.EarnScoreForLargestWaterAreaTile;
		}
	}
}
