/*
 * Action whose constructor sets Type to UndoMarker; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class UndoMarkerAction : IXSActionBase
	{
		public UndoMarkerAction()
		{
			Type = ActionType.UndoMarker;
		}
	}
}
