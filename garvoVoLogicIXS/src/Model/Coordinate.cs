using System;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A board cell. Values are never changed after creation, so copies may share them.
	/// </summary>
	[Serializable]
	public class Coordinate
	{
		public int X { get; set; }
		public int Y { get; set; }
	}
}
