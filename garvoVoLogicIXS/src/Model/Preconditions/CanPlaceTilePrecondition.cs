/*
 * Precondition whose constructor sets Type to CanPlaceTile; Unblocked starts false.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Preconditions
{
	[Serializable]
	public class CanPlaceTilePrecondition : PreconditionBase
	{
		public CanPlaceTilePrecondition()
		{
			Type = PreconditionType.CanPlaceTile;
		}
	}
}
