/*
 * Precondition whose constructor sets Type to CanAffordPrice; Unblocked starts false.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Preconditions
{
	[Serializable]
	public class CanAffordPricePrecondition : PreconditionBase
	{
		public CanAffordPricePrecondition()
		{
			Type = PreconditionType.CanAffordPrice;
		}
	}
}
