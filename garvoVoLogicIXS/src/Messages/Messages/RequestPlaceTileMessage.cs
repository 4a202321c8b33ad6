/*
 * Serializable request message carrying a player id, tile id, x and y position and orientation for
 * placing a tile. ReloadMessageManager matches on this type and passes the five fields to
 * RequestPlaceTile. Both constructors set MessageType to the class's full type name, so a message
 * built empty still reports its type.
 */
using System;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Logic.IXS.Messages.Messages {
	[Serializable]
    public class RequestPlaceTileMessage : garvoVoMessageBase {

        public RequestPlaceTileMessage() {
			MessageType = typeof (RequestPlaceTileMessage).ToString();
        }

		/// <summary>
		/// GameId and MessageID are left unset here; only MessageType and the placement fields are
		/// filled in.
		/// </summary>
		public RequestPlaceTileMessage(Guid playerId, int tileId, int xPos, int yPos, int orientation) {
			MessageType = typeof(RequestPlaceTileMessage).ToString();
			PlayerId = playerId;
			TileId = tileId;
			XPos = xPos;
			YPos = yPos;
			Orientation = orientation;
		}

	    public int Orientation { get; set; }
	    public int YPos { get; set; }
	    public int XPos { get; set; }
	    public int TileId { get; set; }
	    public Guid PlayerId { get; set; }
	    public override string MessageType { get; set; }
	    public override Guid GameId { get; set; }
	    public override Guid MessageID { get; set; }

	    public override string MessageAsText() {
            throw new NotImplementedException();
        }
    }
}
