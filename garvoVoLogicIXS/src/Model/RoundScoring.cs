/*
 * Pairs an id and an index with one IXSActionBase, as a serializable record.
 */
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	[Serializable]
	public class RoundScoring
	{
		public int Id { get; set; }
		public int Index { get; set; }
		public IXSActionBase Action { get; set; }
	}
}
