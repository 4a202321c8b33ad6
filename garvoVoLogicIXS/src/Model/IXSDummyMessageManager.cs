/*
 * Every member is a virtual void method with an empty body, so a call neither returns a value nor
 * changes any state, and the game logic that reports through this manager runs as it otherwise
 * would, only unseen. A subclass overrides just the calls it reacts to and keeps these empty
 * bodies for all the rest. Display, Interaction and Request members are handled alike here.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A message manager that shows nothing and asks nobody: for undo, for starting a game that
	/// no one watches, and as the base of the managers that override only what they handle.
	/// </summary>
	public class IXSDummyMessageManager : IIXSMessageManager
	{
		/// <summary>
		/// An override need not call the base member, since the base member does nothing.
		/// </summary>
		public virtual void DisplayAITakeOver(Guid userId) { }
		public virtual void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation) { }
		public virtual void DisplayVictory(List<Guid> scoreorder) { }
		public virtual void DisplayDraftedTiles(Guid playerId, List<int> tiles) { }
		public virtual void DisplaySetTilePrices(Guid playerId, List<int> prices) { }
		public virtual void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase) { }
		public virtual void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount) { }
		public virtual void DisplayIncome(Guid playerId, int totalincome, int newgold) { }
		public virtual void DisplayPlayerTurnEnded(Guid playerId) { }
		public virtual void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost) { }
		public virtual void DisplayTileSaved(Guid playerId, int tileId) { }
		public virtual void DisplayTileConnectedByRoadToCastle(Guid playerId, int tileId, int coordinateX, int coordinateY) { }
		public virtual void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects) { }
		public virtual void DisplayCompletedRegion(Guid playerId, int regionid) { }
		public virtual void DisplayEvaluatingScoringCard(int scoringcardIndex) { }
		public virtual void DisplayCastleRoadScore(Guid playerId, int tileId, int score) { }
		/// <summary>
		/// InteractionPlayerTurn and the other Interaction members prompt nobody here, so a seat
		/// whose turn is signalled only through this manager is shown no prompt.
		/// </summary>
		public virtual void InteractionPlayerTurn(Guid playerId) { }
		public virtual void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score) { }
		public virtual void DisplayRegionScore(Guid playerId, int regionId, int score) { }
		public virtual void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled) { }
		public virtual void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score) { }
		public virtual void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll) { }
		public virtual void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score) { }
		public virtual void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score) { }
		public virtual void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes) { }
		public virtual void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score) { }
		public virtual void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score) { }
		public virtual void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score) { }
		public virtual void DisplayLargestSeaScore(Guid playerId, int regionId, int score) { }
		public virtual void DisplayGoldToScoreEndgame(Guid playerId, int score) { }
		public virtual void DisplayAIThinking(string message) { }
		public virtual void DisplayDiscardUnplacableTile(Guid playerId, int tileId) { }
		public virtual void InteractionSetPricePhase(Guid playerId) { }
		/// <summary>
		/// The reload flag is accepted and ignored here, as are tilesToPlace and reload in
		/// InteractionConstructionPhase.
		/// </summary>
		public virtual void InteractionPurchasingPhase(Guid playerId, bool reload) { }
		public virtual void InteractionEndTurn(Guid playerId) { }
		public virtual void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload) { }
		public virtual void DisplayDiscardedTile(Guid playerId, int discardTileId) { }
		/// <summary>
		/// Request members forward nothing, so a request made through this manager, RequestUndo
		/// included, reaches no game and leaves its state unchanged.
		/// </summary>
		public virtual void RequestEndTurn(Guid playerId) { }
		public virtual void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation) { }
		public virtual void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex) { }
		public virtual void RequestSetPrice(Guid playerId, List<int> prices) { }
		public virtual void RequestUndo() { }
	}
}
