using System;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A landscape tile: five fields (Top, Left, Bottom, Right, Centre) of a landscape type each,
	/// the objects on each field, the roads between its edges and, on scroll tiles, the scroll.
	/// </summary>
	[Serializable]
	public class LandscapeTile
	{
		public int Id { get; set; }
		public Coordinate Coordinate { get; set; }
		public int Orientation { get; set; }
		public LandscapeType[] LandscapeTypes { get; set; }
		public int[][] LandscapeObjects { get; set; }
		public bool[][] Roads { get; set; }
		public int[] RegionIds { get; set; }
		public int[] NeighborIds { get; set; }
		public bool ConnectedToCastle { get; set; }
		public IXSActionBase BonusScore { get; set; }

		public LandscapeTile()
		{
		}

		/// <summary>
		/// Copies the tile's placement state; the landscape, objects, roads and scroll never change
		/// in play and are shared.
		/// </summary>
		public LandscapeTile(LandscapeTile other)
		{
			Id = other.Id;
			Coordinate = other.Coordinate;
			Orientation = other.Orientation;
			LandscapeTypes = other.LandscapeTypes;
			LandscapeObjects = other.LandscapeObjects;
			Roads = other.Roads;
			RegionIds = (int[])other.RegionIds.Clone();
			NeighborIds = (int[])other.NeighborIds.Clone();
			ConnectedToCastle = other.ConnectedToCastle;
			BonusScore = other.BonusScore;
		}

		public int GetAllLandscapeObjects(LandscapeObjectType type)
		{
			int sum = 0;
			for (int i = 0; i < 5; i++) sum += LandscapeObjects[i][(int)type];
			return sum;
		}

		/// <summary>
		/// True when the centre field differs from all four edges and so forms a closed region of
		/// its own.
		/// </summary>
		public bool hasCentralRegion()
		{
			for (int i = 0; i < 4; i++)
				if (LandscapeTypes[i] == LandscapeTypes[(int)Position.Center]) return false;
			return true;
		}
	}
}
