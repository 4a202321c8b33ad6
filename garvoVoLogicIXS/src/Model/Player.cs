/*
 * Holds one seat's state as plain settable properties with no logic of its own. Game.CopyPlayer
 * gives every array, list and dictionary here its own copy, so a new property must be added there
 * too, or a copied game leaves it at its default.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A seat: its gold and score, its 37 by 37 board (Tiles, index y * 37 + x, 255 = empty),
	/// its regions and objects, and the tiles it drafted, priced, bought and must place.
	/// </summary>
	[Serializable]
	public class Player
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string ImageUrl { get; set; }
		public bool IsAI { get; set; }
		public bool DroppedOut { get; set; }
		public float Score { get; set; }
		public int Gold { get; set; }
		public Statistics Stats { get; set; }
		public int[] LandscapeObjects { get; set; }
		public Dictionary<int, Region> Regions { get; set; }
		public byte[] Tiles { get; set; }
		public List<int> TileList { get; set; }
		/// <summary>
		/// The can-place precondition passes these to TileController.GetAllChoices and counts a
		/// placement as legal when a returned choice has an XPos of 0 or more.
		/// </summary>
		public List<int> TilesToPlace { get; set; }
		public List<int> AvailableTiles { get; set; }
		/// <summary>
		/// The can-afford precondition sums only the positive entries: prices 3, 0 and 2 total 5,
		/// which passes with Gold 5 and fails with Gold 4.
		/// </summary>
		public List<int> TilePrices { get; set; }
		public List<KeyValuePair<int, byte>> TilePlacementOrders { get; set; }
		public int WhiskyIncome { get; set; }
		public List<int> WhiskyTiles { get; set; }
		public List<IXSActionBase> RoundScoringActions { get; set; }
		public List<WandererAbilities> WandererAbilities { get; set; }
		public int AdditionalGoldIncome { get; set; }
		public int AdditionalScoreIncome { get; set; }
		public int HeraldPosition { get; set; }
		public int MerchantPosition { get; set; }
		public int WarriorPosition { get; set; }
		public int AxeIndex { get; set; }
		public int MaxWandererActions { get; set; }
		public int WandererReach { get; set; }
		public int[] BonusOneOrder { get; set; }
		public int[] BonusTwoOrder { get; set; }
		public int[] BonusThreeOrder { get; set; }
	}
}
