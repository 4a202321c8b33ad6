/*
 * Action typed EarnScoreForAnimalsNextToFarms, carrying a single float, OldScore, beyond the base
 * fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScoreForAnimalsNextToFarmsAction : IXSActionBase
	{
		public float OldScore { get; set; }

		public EarnScoreForAnimalsNextToFarmsAction()
		{
			Type = ActionType.EarnScoreForAnimalsNextToFarms;
		}
	}
}
