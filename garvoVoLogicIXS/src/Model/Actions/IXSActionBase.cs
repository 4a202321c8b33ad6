/*
 * Base of the action classes. Each subclass constructor sets Type, and this constructor starts
 * Preconditions and FollowUpActions as empty lists rather than null. UndoPlayer is an extra Guid.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model.Preconditions;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class IXSActionBase
	{
		public IXSActionBase()
		{
			Preconditions = new List<PreconditionBase>();
			FollowUpActions = new List<IXSActionBase>();
		}

		public ActionType Type { get; set; }
		public List<PreconditionBase> Preconditions { get; set; }
		public List<IXSActionBase> FollowUpActions { get; set; }
		public Guid UndoPlayer { get; set; }
	}
}
