/*
 * Serializable signal for completing a tile placement. It carries a game id, player, tile, x and y
 * position and orientation. The full constructor also sets the inherited GameId, while the empty
 * one leaves everything at defaults.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;

namespace garvoVo.Logic.IXS.Messages.Signals {
	[Serializable]
	public class RequestCompletePlacementSignal : garvoVoBaseSignal<RequestCompletePlacementSignal> {

		public Guid PlayerId { get; set; }
		public int TileId { get; set; }
		public int XPos { get; set; }
		public int YPos { get; set; }
		public int Orientation { get; set; }

		public RequestCompletePlacementSignal() {}

		public RequestCompletePlacementSignal(Guid gameId, Guid playerId, int tileId, int xPos, int yPos, int orientation)
		{
			GameId = gameId;
			PlayerId = playerId;
			TileId = tileId;
			XPos = xPos;
			YPos = yPos;
			Orientation = orientation;
		}
	}
}
