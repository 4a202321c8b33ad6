using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerBridgeOnAdvancementSheet : IXSActionBase
	{
		/// <summary>
		/// Class name differs from the file name; its type is EarnScorePerBridgeOnAdvancement.
		/// </summary>
		public EarnScorePerBridgeOnAdvancementSheet()
		{
			Type = ActionType.EarnScorePerBridgeOnAdvancement;
		}
	}
}
