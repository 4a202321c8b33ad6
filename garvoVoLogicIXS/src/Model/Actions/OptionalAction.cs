/*
 * Action whose constructor sets Type to Optional; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class OptionalAction : IXSActionBase
	{
		public OptionalAction()
		{
			Type = ActionType.Optional;
		}
	}
}
