/*
 * Base precondition: a PreconditionType tag plus an Unblocked flag, which is false by default.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Preconditions
{
	[Serializable]
	public class PreconditionBase
	{
		public PreconditionType Type { get; set; }
		public bool Unblocked { get; set; }
	}
}
