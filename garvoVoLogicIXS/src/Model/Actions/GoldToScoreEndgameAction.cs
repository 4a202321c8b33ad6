/*
 * Action typed GoldToScoreEndgame, carrying one float OldScore beyond the base fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class GoldToScoreEndgameAction : IXSActionBase
	{
		public float OldScore { get; set; }
		
		public GoldToScoreEndgameAction()
		{
			Type = ActionType.GoldToScoreEndgame;
		}
	}
}
