using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A connected area of one landscape type on a player's board; it is complete when no edge is
	/// left open.
	/// </summary>
	[Serializable]
	public class Region
	{
		public int Id { get; set; }
		public int[] LandscapeObjects { get; set; }
		public LandscapeType LandscapeType { get; set; }
		public int OpenEdges { get; set; }
		public List<int> TileIds { get; set; }

		public Region()
		{
		}

		public Region(Region other)
		{
			Id = other.Id;
			LandscapeObjects = (int[])other.LandscapeObjects.Clone();
			LandscapeType = other.LandscapeType;
			OpenEdges = other.OpenEdges;
			TileIds = new List<int>(other.TileIds);
		}

		public bool IsComplete()
		{
			return OpenEdges == 0;
		}
	}
}
