using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// What an IXS game is created from beyond the seats: the variant, the scoring tiles, the
	/// seed and whether AIs act asynchronously.
	/// </summary>
	[Serializable]
	public class IXSAdditionalData : IAdditionalGameData
	{
		public bool Wanderer { get; set; }
		public List<int> ScoringTiles { get; set; }
		public int RandomSeed { get; set; }
		public bool AsyncAIPriceing { get; set; }
		public bool AsyncAIConstruction { get; set; }
		public GameType GameType { get; set; }
		public Guid GameId { get; set; }
		public int TurnTimeInMinutes { get; set; }
		public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }
	}
}
