/*
 * Player statistics implementing IGameStatistics: match, friendly-match and ELO counters plus
 * tile, gold and area totals, with GamesWithTiles as a 16-slot int array. The parameterless
 * constructor allocates that array. Combine merges two records into a new one and changes neither
 * input.
 */
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.IXS.Model
{
	[Serializable]
	public class Statistics: IGameStatistics
	{
		/// <summary>
		/// Copies only the match and rating counters; the tile, gold and area fields stay at
		/// defaults, GamesWithTiles all zero.
		/// </summary>
		public Statistics(Statistics stats) : this()
		{
			PlayedMatches = stats.PlayedMatches;                      
			WonMatches = stats.WonMatches;           
			LostMatches = stats.LostMatches;              
			PlayedFriendlyMatches = stats.PlayedFriendlyMatches;
			WonFriendlyMatches = stats.WonFriendlyMatches;       
			LostFriendlyMatches = stats.LostFriendlyMatches;
			HighestELOScore = stats.HighestELOScore;      
			CurrentELOScore = stats.CurrentELOScore;
		}

		public Statistics()
		{
			// Sixteen slots. Combine reads indices 0 to 15 of both inputs, so a shorter array
			// there throws IndexOutOfRangeException.
			GamesWithTiles = new int[16];
		}

		public int PlayedMatches { get; set; }
		public int WonMatches { get; set; }
		public int LostMatches { get; set; }
		public int PlayedFriendlyMatches { get; set; }
		public int WonFriendlyMatches { get; set; }
		public int LostFriendlyMatches { get; set; }
		public int HighestELOScore { get; set; }
		public int CurrentELOScore { get; set; }
		public int TilesPlaced { get; set; }
		public int[] GamesWithTiles { get; set; }
		public int GoldEarned { get; set; }
		public int BoughtTiles { get; set; }
		public int LargestAreaBuilt { get; set; }

		/// <summary>
		/// Builds a fresh record in which counts are summed and HighestELOScore and
		/// LargestAreaBuilt take the larger value. CurrentELOScore comes from second alone, so
		/// argument order matters. Example: first has Highest 1500 and Current 1480, second has
		/// Highest 1420 and Current 1410; the result holds Highest 1500 and Current 1410. Both
		/// arguments must be Statistics, or the casts throw InvalidCastException.
		/// </summary>
		public IGameStatistics Combine(IGameStatistics first, IGameStatistics second)
		{
			var one = (Statistics)first;
			var two = (Statistics)second;
			var result = new Statistics
			                    	{
			                    		CurrentELOScore = two.CurrentELOScore,
			                    		HighestELOScore = one.HighestELOScore > two.HighestELOScore ? one.HighestELOScore : two.HighestELOScore,
			                    		LostMatches = one.LostMatches + two.LostMatches,
			                    		PlayedMatches = one.PlayedMatches + two.PlayedMatches,
			                    		WonMatches = one.WonMatches + two.WonMatches,
			                    		PlayedFriendlyMatches = one.PlayedFriendlyMatches + two.PlayedFriendlyMatches,
			                    		WonFriendlyMatches = one.WonFriendlyMatches + two.WonFriendlyMatches,
			                    		LostFriendlyMatches = one.LostFriendlyMatches + two.LostFriendlyMatches,
			                    		TilesPlaced = one.TilesPlaced + two.TilesPlaced,
			                    		GoldEarned = one.GoldEarned + two.GoldEarned,
			                    		BoughtTiles = one.BoughtTiles + two.BoughtTiles,
			                    		GamesWithTiles = new int[16]
			                    	};

			// Element-wise sum, where slot i of the result is first's slot i plus second's slot i.
			for (var i = 0; i < 16; i++)
			{
				result.GamesWithTiles[i] = one.GamesWithTiles[i] + two.GamesWithTiles[i];
			}

			result.LargestAreaBuilt = one.LargestAreaBuilt > two.LargestAreaBuilt ? one.LargestAreaBuilt : two.LargestAreaBuilt;
			
			return result;
		}
	}
}
