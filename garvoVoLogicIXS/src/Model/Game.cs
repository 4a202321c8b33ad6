using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// The whole state of one game: its players and their boards, the tiles, the rounds and their
	/// scoring cards, the phase, the pending actions and the undo history.
	/// </summary>
	[Serializable]
	public class Game : IBaseGameBase
	{
		public Guid Id { get; set; }
		public MetaGameInfos MetaGameInfos { get; set; }
		public NetworkGameInfos NetworkGameInfos { get; set; }
		public List<TurnStep> TurnSteps { get; set; }
		public Dictionary<Guid, Player> Players { get; set; }
		public List<Guid> PlayerGuidsSorted { get; set; }
		public List<Guid> AwaitingInputFromPlayers { get; set; }
		public List<Guid> AwaitingEndTurnFromPlayers { get; set; }
		public GamePhase GamePhase { get; set; }
		public ActiveRoundDescription RoundDescription { get; set; }
		public List<AdvanceTechAction> HeroldAdvanceActions { get; set; }
		public List<AdvanceTechAction> MerchantAdvanceActions { get; set; }
		public List<AdvanceTechAction> WarriorAdvanceActions { get; set; }
		public int CurrentRoundIndex { get; set; }
		public List<RoundScoring> RoundScorings { get; set; }
		public List<List<int>> Rounds { get; set; }
		public List<LandscapeTile> LandscapeTiles { get; set; }
		public List<int> UnplacedTiles { get; set; }
		public bool Wanderer { get; set; }
		public List<Guid> PlayerOrder { get; set; }
		public int NextRegionId { get; set; }
		public List<IXSActionBase> UndoActions { get; set; }
		public int RandomSeed { get; set; }
		public CoreClrRandom RandGenerator { get; set; }
		public bool Copy { get; set; }
		public bool StopContinuing { get; set; }
		public List<RoundStat> RoundStats { get; set; }
		public bool AsyncAIPriceing { get; set; }
		public bool AsyncAIConstruction { get; set; }

		public Game()
		{
			AwaitingInputFromPlayers = new List<Guid>();
			AwaitingEndTurnFromPlayers = new List<Guid>();
		}

		/// <summary>
		/// A deep copy for simulation: the rules can run and undo on it without touching the
		/// original.
		/// </summary>
		public Game(Game other) : this()
		{
			other.ValueCopy(this);
		}

		/// <summary>
		/// The first awaited player who is human, or any awaited player when includeAI is set;
		/// Guid.Empty when there is none.
		/// </summary>
		public Guid GetNextAwaitingId(bool includeAI)
		{
			return AwaitingInputFromPlayers.FirstOrDefault(id => includeAI || !Players[id].IsAI);
		}

		/// <summary>
		/// The player after current in the turn order, or Guid.Empty when current is last.
		/// </summary>
		public Guid GetNextPlayerInOrder(Guid current)
		{
			int index = PlayerOrder.IndexOf(current) + 1;
			return index < PlayerOrder.Count ? PlayerOrder[index] : Guid.Empty;
		}

		/// <summary>
		/// The turn order in seat order, starting with the seat after currentFirst.
		/// </summary>
		public List<Guid> GetNextPlayerOrder(Guid currentFirst)
		{
			return RotatedSeats(PlayerGuidsSorted.IndexOf(currentFirst) + 1);
		}

		/// <summary>
		/// The turn order in seat order, starting with the seat before currentFirst; the inverse of
		/// GetNextPlayerOrder.
		/// </summary>
		public List<Guid> GetPriorPlayerOrder(Guid currentFirst)
		{
			return RotatedSeats(PlayerGuidsSorted.IndexOf(currentFirst) - 1);
		}

		private List<Guid> RotatedSeats(int first)
		{
			int count = PlayerGuidsSorted.Count;
			var order = new List<Guid>();
			for (int i = 0; i < count; i++) order.Add(PlayerGuidsSorted[((first + i) % count + count) % count]);
			return order;
		}

		/// <summary>
		/// Overwrites target in place with a deep copy of this game and marks it a copy. Rounds,
		/// network infos, turn steps and the advance lists never change in play and are shared.
		/// </summary>
		public void ValueCopy(Game target)
		{
			target.Id = Id;
			target.MetaGameInfos = new MetaGameInfos(MetaGameInfos);
			target.NetworkGameInfos = NetworkGameInfos;
			target.TurnSteps = TurnSteps;
			target.Players = Players.ToDictionary(pair => pair.Key, pair => CopyPlayer(pair.Value));
			target.PlayerGuidsSorted = new List<Guid>(PlayerGuidsSorted);
			target.AwaitingInputFromPlayers = new List<Guid>(AwaitingInputFromPlayers);
			target.AwaitingEndTurnFromPlayers = new List<Guid>(AwaitingEndTurnFromPlayers);
			target.GamePhase = GamePhase;
			target.RoundDescription = new ActiveRoundDescription
			{
				EnqueuedActions = RoundDescription.EnqueuedActions.Select(CopyAction).ToList(),
				ActionToComplete = CopyAction(RoundDescription.ActionToComplete)
			};
			target.HeroldAdvanceActions = HeroldAdvanceActions;
			target.MerchantAdvanceActions = MerchantAdvanceActions;
			target.WarriorAdvanceActions = WarriorAdvanceActions;
			target.CurrentRoundIndex = CurrentRoundIndex;
			target.RoundScorings = RoundScorings.Select(r => new RoundScoring { Id = r.Id, Index = r.Index, Action = CopyAction(r.Action) }).ToList();
			target.Rounds = Rounds;
			target.LandscapeTiles = LandscapeTiles.Select(t => new LandscapeTile(t) { BonusScore = CopyAction(t.BonusScore) }).ToList();
			target.UnplacedTiles = new List<int>(UnplacedTiles);
			target.Wanderer = Wanderer;
			target.PlayerOrder = new List<Guid>(PlayerOrder);
			target.NextRegionId = NextRegionId;
			target.UndoActions = new List<IXSActionBase>(UndoActions);
			target.RandomSeed = RandomSeed;
			target.RandGenerator = new CoreClrRandom(RandGenerator);
			target.Copy = true;
			target.StopContinuing = StopContinuing;
			target.RoundStats = RoundStats.Select(s => new RoundStat(s)).ToList();
			target.AsyncAIPriceing = AsyncAIPriceing;
			target.AsyncAIConstruction = AsyncAIConstruction;
		}

		private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Actions that are still to run keep their undo values on themselves, so a copy gets its
		/// own.
		/// </summary>
		internal static IXSActionBase CopyAction(IXSActionBase action)
		{
			return action == null ? null : (IXSActionBase)memberwiseClone.Invoke(action, null);
		}

		private static Player CopyPlayer(Player p)
		{
			return new Player
			{
				Id = p.Id,
				Name = p.Name,
				ImageUrl = p.ImageUrl,
				IsAI = p.IsAI,
				DroppedOut = p.DroppedOut,
				Score = p.Score,
				Gold = p.Gold,
				Stats = new Statistics(p.Stats)
				{
					TilesPlaced = p.Stats.TilesPlaced,
					GamesWithTiles = (int[])p.Stats.GamesWithTiles.Clone(),
					GoldEarned = p.Stats.GoldEarned,
					BoughtTiles = p.Stats.BoughtTiles,
					LargestAreaBuilt = p.Stats.LargestAreaBuilt
				},
				LandscapeObjects = (int[])p.LandscapeObjects.Clone(),
				Regions = p.Regions.ToDictionary(pair => pair.Key, pair => new Region(pair.Value)),
				Tiles = (byte[])p.Tiles.Clone(),
				TileList = new List<int>(p.TileList),
				TilesToPlace = new List<int>(p.TilesToPlace),
				AvailableTiles = new List<int>(p.AvailableTiles),
				TilePrices = new List<int>(p.TilePrices),
				TilePlacementOrders = new List<KeyValuePair<int, byte>>(p.TilePlacementOrders),
				WhiskyIncome = p.WhiskyIncome,
				WhiskyTiles = new List<int>(p.WhiskyTiles),
				RoundScoringActions = p.RoundScoringActions.Select(CopyAction).ToList(),
				WandererAbilities = new List<WandererAbilities>(p.WandererAbilities),
				AdditionalGoldIncome = p.AdditionalGoldIncome,
				AdditionalScoreIncome = p.AdditionalScoreIncome,
				HeraldPosition = p.HeraldPosition,
				MerchantPosition = p.MerchantPosition,
				WarriorPosition = p.WarriorPosition,
				AxeIndex = p.AxeIndex,
				MaxWandererActions = p.MaxWandererActions,
				WandererReach = p.WandererReach,
				BonusOneOrder = (int[])p.BonusOneOrder.Clone(),
				BonusTwoOrder = (int[])p.BonusTwoOrder.Clone(),
				BonusThreeOrder = (int[])p.BonusThreeOrder.Clone()
			};
		}
	}
}
