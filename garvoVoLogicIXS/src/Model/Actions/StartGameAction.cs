/*
 * Action whose constructor sets Type to StartGame; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class StartGameAction : IXSActionBase
	{
		public StartGameAction()
		{
			Type = ActionType.StartGame;
		}
	}
}
