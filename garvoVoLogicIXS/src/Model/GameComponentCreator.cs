using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Logic.IXS.Model.TransportData;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// Creates the game's components (landscape tiles, draw pool, scoring cards) and tells what a
	/// scoring card awards a player now.
	/// </summary>
	public static class GameComponentCreator
	{
		/// <summary>
		/// Id of the first castle; seat s gets castle CastleId + s. Lower ids are the drawn tiles.
		/// </summary>
		private const int CastleId = 74;

		/// <summary>
		/// Object letters, in LandscapeObjectType order: Sheep, Whisky, sHip, Cattle, Broch, Farm,
		/// Lighthouse, wandeRer.
		/// </summary>
		private const string ObjectLetters = "swhcbflr";

		/// <summary>
		/// One entry per tile, the index is the tile id (four a line): 0..73 are drawn, 74..78 the
		/// castles. An entry holds space-separated parts:
		/// 1. five letters, the landscape of the fields Top, Left, Bottom, Right, Centre
		///    (M Mountain, W Water, P Pasture);
		/// 2. the objects, one pair per object: field digit (0..4, order as above) and object letter
		///    (see ObjectLetters); "-" for none;
		/// 3. the edge digits (0..3) a road leaves by, all joined at the centre; "-" for none;
		/// 4. optional, a scroll: object letter, required amount, score gained per that amount.
		/// </summary>
		private static readonly string[] Tiles =
		{
			"PMWPP 2h -", "WPPWM 0l1w2s 1", "PWPWW 2w4h -", "WPPPW 0h4h4l -",
			"MPPPP 1c -", "WMWPP 1b4r 3", "MMPMW 4h4l -", "PMMPP 0s4w 03",
			"WMPPW 1b1b4l -", "MWWPP 0b2h2h4f 3", "PPWWW - -", "PWPPP 4c4w 02",
			"WPPWM 0h2s3l 1", "WPPPP 0h4f4s -", "PPMPW - -", "PMMMM - 0",
			"WWPPW 2c4h -", "MPMPM 0r 13", "WPPPW 2c3s -", "MMMPM - -",
			"PPPWP 3l4f 12", "MPPPP 0b 12", "WWPWW 2s2s4h4h -", "PPPPP 4c4w -",
			"MPMPM 1c1w 13", "WPWWP 4c4c 1", "MWWWM - - h21", "PWPWP 0s2c4c - h21",
			"PPPPP 4w 0", "WPPPW 3f3w3w4h -", "WPMWW 2b4h -", "PPPWP 1s3h4s 01",
			"WMPWW 2s2s2w -", "MPPPW 4h -", "PPWMW 1r1w -", "MMWWM - - w21",
			"WPPMP 3b4c 12", "WMPPP 4f4r 2", "PWPPW 4h -", "MPWMP - -",
			"WMPPW 4h -", "WPMMW - -", "PPMPP 2b4c4f 3 f11", "PWWPP 2h3w 03",
			"MPMMM 1w 1", "WPPPP 0h 1", "WPPPP 4f4f4w 2", "MMPPP 4f4s 23",
			"WPWPW 2l3w - w21", "MPWPW 0b1w3w - l11", "MPPPP 0b3s4f4w -", "PPWMP 0s4w 01",
			"PPPWP 1w4c4s 01 s21", "PPWPP 2h4w 013", "PWPWW - -", "WMMPM 2r -",
			"PPWWP 2l4f4s 01", "PPPWP 0s4r4w 12", "WWWPP 4s4w 3", "MWPPM 3w3w 23",
			"MMMPM 3s -", "WPMPP 0l2b4f 13 b11", "WPPWW 4h4h -", "MWPPW 0b0b1h -",
			"WPWWP 0l 1", "PPWMP 2l4s4s 0 s21", "PWMPP 4c -", "WMMMM 0h4r -",
			"PPMWW 1s1w3h4l -", "WWPWW - -", "WPPPW 2s3s -", "MPWMM 1w 1",
			"WMMPP 0h0l -", "PMPWM 2c2f3l 02 c11", "PMPWP - 02", "PWPMP - 02",
			"PMPWP - 02", "PWPMP - 02", "PMPWP - 02"
		};

		/// <summary>
		/// Every tile, list[i].Id == i, unplaced and unrotated, with the starting region ids that
		/// undo also rebuilds. Castles are connected to themselves.
		/// </summary>
		public static List<LandscapeTile> CreateAllTiles(bool wanderer)
		{
			List<LandscapeTile> tiles = new List<LandscapeTile>();
			for (int id = 0; id < Tiles.Length; id++)
			{
				string[] part = Tiles[id].Split(' ');
				LandscapeTile tile = new LandscapeTile
				{
					Id = id,
					Coordinate = new Coordinate { X = -1, Y = -1 },
					Orientation = 0,
					LandscapeTypes = new LandscapeType[5],
					LandscapeObjects = new int[5][],
					Roads = new bool[4][],
					RegionIds = new int[] { -1, -1, -1, -1, -1 },
					NeighborIds = new int[] { -1, -1, -1, -1 },
					ConnectedToCastle = id >= CastleId
				};
				for (int f = 0; f < 5; f++)
				{
					tile.LandscapeTypes[f] = (LandscapeType)"MWP".IndexOf(part[0][f]);
					tile.LandscapeObjects[f] = new int[(int)LandscapeObjectType.COUNT];
				}
				for (int k = 0; k + 1 < part[1].Length; k += 2)
					tile.LandscapeObjects[part[1][k] - '0'][ObjectLetters.IndexOf(part[1][k + 1])]++;
				for (int e = 0; e < 4; e++) tile.Roads[e] = new bool[4];
				if (part[2] != "-")
					foreach (char a in part[2])
						foreach (char b in part[2])
							tile.Roads[a - '0'][b - '0'] = true;
				if (part.Length > 3)
					tile.BonusScore = new EarnScorePerRessourcesAction
					{
						RessourceType = (LandscapeObjectType)ObjectLetters.IndexOf(part[3][0]),
						RequiredRessourceAmount = part[3][1] - '0',
						GainedScore = part[3][2] - '0',
						Region = true,
						FieldId = id
					};
				TileController.DoStartingRegions(tile, Position.Top, -2);
				TileController.DoStartingRegions(tile, Position.Left, -3);
				TileController.DoStartingRegions(tile, Position.Bottom, -4);
				TileController.DoStartingRegions(tile, Position.Right, -5);
				tiles.Add(tile);
			}
			return tiles;
		}

		/// <summary>
		/// The draw pool: every tile but the castles.
		/// </summary>
		public static List<int> CreateUnplacedTiles(bool wanderer)
		{
			List<int> ids = new List<int>();
			for (int id = 0; id < CastleId; id++) ids.Add(id);
			return ids;
		}

		/// <summary>
		/// The four scoring cards, Index 0..3. Four given ids are used as given, or shuffled with
		/// rand when randomizeOrder is set; otherwise four distinct ids are drawn with rand.
		/// </summary>
		public static List<RoundScoring> CreateRoundScorings(CoreClrRandom rand, bool wanderer, List<int> scoringTiles, bool randomizeOrder)
		{
			List<int> ids = new List<int>();
			if (scoringTiles != null && scoringTiles.Count == 4)
			{
				ids.AddRange(scoringTiles);
				if (randomizeOrder)
				{
					for (int i = 3; i > 0; i--)
					{
						int j = rand.Next(i + 1);
						int swap = ids[i];
						ids[i] = ids[j];
						ids[j] = swap;
					}
				}
			}
			else
			{
				List<int> pool = new List<int>();
				for (int id = 0; id < 16; id++) pool.Add(id);
				for (int i = 0; i < 4; i++)
				{
					int k = rand.Next(pool.Count);
					ids.Add(pool[k]);
					pool.RemoveAt(k);
				}
			}
			// Each card gets a fresh action; the ids are the ScoringType values.
			List<RoundScoring> scorings = new List<RoundScoring>();
			for (int i = 0; i < 4; i++)
			{
				IXSActionBase action = ids[i] switch
				{
					(int)ScoringType.ChildsCompetition => new EarnScorePerSquaresOnMapAction { Score = 2 },
					(int)ScoringType.CrosswordCompetition => new EarnScoreForCompletedRegionAction { MinSize = 0, LandscapeType = LandscapeType.None, Score = 1 },
					(int)ScoringType.ShepherdsCompetition => new EarnScorePerRessourcesAction { RessourceType = LandscapeObjectType.Sheep, RequiredRessourceAmount = 1, GainedScore = 1, Region = false },
					(int)ScoringType.MemoryCompetition => new EarnScoreForCompletedRegionAction { MinSize = 3, LandscapeType = LandscapeType.None, Score = 3 },
					(int)ScoringType.ThinkingSportCompetition => new EarnScorePerBrochsOnMountainsAction(),
					(int)ScoringType.EconomicSportCompetition => new EarnScoreForBrochFarmLighthouseSetAction(),
					(int)ScoringType.ModernOlympicWhiKoCouncil => new EarnScoreForMostRessourcesAction { RessourceType = LandscapeObjectType.Whisky, FirstScore = 5, SecondScore = 2 },
					(int)ScoringType.ModernOlympicSailorsCouncil => new EarnScoreForMostRessourcesAction { RessourceType = LandscapeObjectType.Ship, FirstScore = 5, SecondScore = 2 },
					(int)ScoringType.ModernOlympicFarmerCouncil => new EarnScoreForAnimalsNextToFarmsAction(),
					(int)ScoringType.ModernOlympicPrimeElephants => new EarnScoreForMostIncomeAction(),
					(int)ScoringType.ModernOlympicGermanCouncil => new EarnScoreForCattleOnCastleRoadAction(),
					(int)ScoringType.ModernOlympicAlbertaCouncil => new EarnScoreForShipLighthouseWaterAreaAction(),
					(int)ScoringType.ModernOlympicIndianaCouncil => new EarnScoreForCastleRoadTileAction(),
					(int)ScoringType.ModernOlympicKievCouncil => new EarnScoreForVerticalLinesAction(),
					(int)ScoringType.RogueTraders => new EarnScoreForLargestWaterAreaTileAction(),
					(int)ScoringType.GreenPioneers => new EarnScoreForCompletedRegionAction { MinSize = 0, LandscapeType = LandscapeType.Mountain, Score = 2 },
					_ => throw new ArgumentOutOfRangeException(nameof(scoringTiles), ids[i], "Unknown scoring card")
				};
				scorings.Add(new RoundScoring { Index = i, Id = ids[i], Action = action });
			}
			return scorings;
		}

		/// <summary>
		/// What scoring card roundScoringId would award player p now; changes nothing.
		/// </summary>
		public static float GetScore(int roundScoringId, Player p, Game g)
		{
			return roundScoringId switch
			{
				(int)ScoringType.ChildsCompetition => ActionController.GetScorePerSquaresOnMap(p, null, 2),
				(int)ScoringType.CrosswordCompetition => ActionController.GetScoreForCompleteRegion(p, 0, LandscapeType.None, 1),
				(int)ScoringType.ShepherdsCompetition => ActionController.GetScorePerRessources(LandscapeObjectType.Sheep, 1, 1, false, p, g, 0, null),
				(int)ScoringType.MemoryCompetition => ActionController.GetScoreForCompleteRegion(p, 3, LandscapeType.None, 3),
				(int)ScoringType.ThinkingSportCompetition => ActionController.GetScorePerBrochsOnMountains(p, null),
				(int)ScoringType.EconomicSportCompetition => ActionController.GetScoreForBrochFarmLighthouseSet(p),
				(int)ScoringType.ModernOlympicWhiKoCouncil => ActionController.GetScoreForMostRessources(p, LandscapeObjectType.Whisky, g, null),
				(int)ScoringType.ModernOlympicSailorsCouncil => ActionController.GetScoreForMostRessources(p, LandscapeObjectType.Ship, g, null),
				(int)ScoringType.ModernOlympicFarmerCouncil => ActionController.GetScoreForAnimalsNextToFarms(p, g, null),
				(int)ScoringType.ModernOlympicPrimeElephants => ActionController.GetScoreForMostIncome(g, p, null),
				(int)ScoringType.ModernOlympicGermanCouncil => ActionController.GetScoreForCattleOnCastleRoad(g, p, null),
				(int)ScoringType.ModernOlympicAlbertaCouncil => ActionController.GetScoreForShipLighthouseWaterArea(p, null),
				(int)ScoringType.ModernOlympicIndianaCouncil => ActionController.GetScoreForCastleRoadTile(g, p, null),
				(int)ScoringType.ModernOlympicKievCouncil => ActionController.GetScoreForVerticalLines(g, p, null),
				(int)ScoringType.RogueTraders => ActionController.GetScoreForLargestWaterAreaTile(p, null),
				(int)ScoringType.GreenPioneers => ActionController.GetScoreForCompleteRegion(p, 0, LandscapeType.Mountain, 2),
				_ => throw new ArgumentOutOfRangeException(nameof(roundScoringId), roundScoringId, "Unknown scoring card")
			};
		}
	}
}
