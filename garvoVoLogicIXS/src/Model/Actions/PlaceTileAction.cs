/*
 * Action typed PlaceTile carrying tile id, x and y position and orientation, the same four fields
 * RequestPlaceTileMessage carries.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class PlaceTileAction : IXSActionBase
	{
		public PlaceTileAction()
		{
			Type = ActionType.PlaceTile;
		}

		public int TileId { get; set; }
		public int XPos { get; set; }
		public int YPos { get; set; }
		public int Orientation { get; set; }
	}
}
