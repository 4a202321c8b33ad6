/*
 * Serializable action typed ConstructionPhaseResolve. Most of its properties are dictionaries
 * keyed by player Guid, covering tiles to place, tile bytes, tile lists, scoring actions, whisky
 * income and tiles, regions, landscape object arrays and placement orders. It also holds a next
 * region id, tiles to reset and LandscapeTiles to revert. The constructor creates none of these
 * collections, so each stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class ConstructionPhaseResolveAction : IXSActionBase
	{
		public Dictionary<Guid, List<int>> OldTilesToPlace { get; set; }  
		public Dictionary<Guid, List<byte>> OldTiles { get; set; }
		public Dictionary<Guid, List<int>> OldTileLists { get; set; }
		public Dictionary<Guid, List<IXSActionBase>> OldScoringActions { get; set; }
		public Dictionary<Guid, int> OldWhiskyIncome { get; set; }
		public Dictionary<Guid, List<int>> OldWhiskyTiles { get; set; }
		public Dictionary<Guid, Dictionary<int, Region>> OldRegions { get; set; }
		public Dictionary<Guid, int[]> OldLandscapeObjects { get; set; }
		public Dictionary<Guid, List<KeyValuePair<int, byte>>> OldPlacementOrders { get; set; }
		public int OldNextRegionId { get; set; }
		public List<int> TilesToReset { get; set; }

		public List<LandscapeTile> OldTilesToRevert { get; set; }

		public ConstructionPhaseResolveAction()
		{
			Type = ActionType.ConstructionPhaseResolve;
		}
	}
}
