/*
 * Action whose constructor sets Type to AdvanceTech; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class AdvanceTechAction : IXSActionBase
	{
		public AdvanceTechAction()
		{
			Type = ActionType.AdvanceTech;
		}
	}
}
