using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// The actions queued to run next, and the action that waits for a player's input.
	/// </summary>
	[Serializable]
	public class ActiveRoundDescription
	{
		public List<IXSActionBase> EnqueuedActions { get; set; }
		public IXSActionBase ActionToComplete { get; set; }

		public ActiveRoundDescription()
		{
			EnqueuedActions = new List<IXSActionBase>();
		}
	}
}
