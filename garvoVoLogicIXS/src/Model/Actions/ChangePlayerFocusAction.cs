/*
 * Internal action typed ChangePlayerFocus that holds both the new PlayerId and the OldPlayerId.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	internal class ChangePlayerFocusAction : IXSActionBase
	{
		public ChangePlayerFocusAction()
		{
			Type = ActionType.ChangePlayerFocus;
		}

		public Guid PlayerId { get; set; }

		public Guid OldPlayerId { get; set; }
	}
}
