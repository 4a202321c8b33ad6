/*
 * Action whose constructor sets Type to EarnScorePerRowWithDoubleSymbols; it adds no fields.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerRowWithDoubleSymbolsAction : IXSActionBase
	{
		public EarnScorePerRowWithDoubleSymbolsAction()
		{
			Type = ActionType.EarnScorePerRowWithDoubleSymbols;
		}
	}
}
