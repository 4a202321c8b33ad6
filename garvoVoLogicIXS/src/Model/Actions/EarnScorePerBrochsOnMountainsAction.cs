/*
 * Action typed EarnScorePerBrochsOnMountains, carrying one float OldScore beyond the base fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerBrochsOnMountainsAction : IXSActionBase
	{
		public float OldScore { get; set; }
		
		public EarnScorePerBrochsOnMountainsAction()
		{
			Type = ActionType.EarnScorePerBrochsOnMountains;
		}
	}
}
