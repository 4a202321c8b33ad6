/*
 * Action typed Continue that stores a GamePhase in OldGamePhase.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class ContinueAction : IXSActionBase
	{
		public GamePhase OldGamePhase { get; set; }

		public ContinueAction()
		{
			Type = ActionType.Continue;
		}
	}
}
