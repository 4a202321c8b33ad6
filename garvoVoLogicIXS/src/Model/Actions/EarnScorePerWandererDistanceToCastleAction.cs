/*
 * Action whose constructor sets Type to EarnScorePerWandererDistanceToCastle; it has no fields of
 * its own.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerWandererDistanceToCastleAction : IXSActionBase
	{
		public EarnScorePerWandererDistanceToCastleAction()
		{
			Type = ActionType.EarnScorePerWandererDistanceToCastle;
		}
	}
}
