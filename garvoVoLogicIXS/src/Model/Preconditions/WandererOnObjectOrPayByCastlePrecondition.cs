/*
 * Precondition whose constructor sets Type to PreconditionType.WandererOnObject; Unblocked starts
 * false.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Preconditions
{
	[Serializable]
	public class WandererOnObjectOrPayByCastlePrecondition : PreconditionBase
	{
		public WandererOnObjectOrPayByCastlePrecondition()
		{
			Type = PreconditionType.WandererOnObject;
		}
	}
}
