/*
 * Per-round statistics: gold and score per player Guid, scroll score totals, and ScoreStat entries
 * keyed by int, where each ScoreStat holds per-player scores.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	[Serializable]
	public class RoundStat
	{
		public Dictionary<Guid, int> PlayerGolds { get; set; }
		public Dictionary<Guid, float> PlayerScores { get; set; }

		public Dictionary<Guid, float> TotalScrollScores { get; set; }
		public Dictionary<int, ScoreStat> ScoreStats { get; set; }

		public RoundStat()
		{
			
		}

		/// <summary>
		/// Deep copy with new dictionaries at both levels, so edits to the copy never reach the
		/// source. Each source map must be non-null, because new Dictionary throws
		/// ArgumentNullException on null.
		/// </summary>
		public RoundStat(RoundStat copy)
		{
			PlayerGolds = new Dictionary<Guid, int>(copy.PlayerGolds);
			PlayerScores = new Dictionary<Guid, float>(copy.PlayerScores);
			TotalScrollScores = new Dictionary<Guid, float>(copy.TotalScrollScores);

			ScoreStats = new Dictionary<int, ScoreStat>();
			foreach (var pair in copy.ScoreStats)
			{
				ScoreStats[pair.Key] = new ScoreStat(pair.Value);
			}
		}
	}

	[Serializable]
	public class ScoreStat
	{
		public Dictionary<Guid, float> PlayerScores { get; set; }

		public ScoreStat()
		{
		}

		public ScoreStat(ScoreStat copy)
		{
			PlayerScores = new Dictionary<Guid, float>(copy.PlayerScores);
		}
	}
}
