using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerBridgeOnAdvancementSheet : IXSActionBase
	{
		/// <summary>
		/// Earns score per bridge on the advancement sheet. Carries no state beyond the base action.
		/// </summary>
		public EarnScorePerBridgeOnAdvancementSheet()
		{
			Type = ActionType.EarnScorePerBridgeOnAdvancement;
		}
	}
}
