/*
 * Action typed SetTileValues holding a Prices list, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class SetTileValuesAction : IXSActionBase
	{
		public SetTileValuesAction()
		{
			Type = ActionType.SetTileValues;
		}

		public List<int> Prices { get; set; }
	}
}
