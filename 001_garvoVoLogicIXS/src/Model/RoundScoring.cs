using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Logic.IXS.Model.ScoringCards;
using garvoVo.Logic.IXS.Tools.Extensibility;
using garvoVo.Logic.IXS.Tools.Extensibility.Attributes;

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
