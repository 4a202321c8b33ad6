/*
 * Applies incoming request messages to a Game through GameLogicController and produces no display
 * or interaction output. HandleMessage hands each message to a TypeSwitch built in the
 * constructor, which unpacks the matching type and forwards its fields. This manager is passed to
 * the controller alongside the Game, and its Display and Interaction methods have empty bodies.
 * Game is read only when a handler runs, so SetGame may follow construction but has to come before
 * the first HandleMessage.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Model;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;

namespace garvoVo.Logic.IXS.Messages{
	public class ReloadMessageManager : IIXSMessageManager, IMessageManagerBase, IReloadMessageManager {

		/// <summary>
		/// Type-to-handler table, built once in the constructor and not replaced afterwards.
		/// </summary>
		private readonly TypeSwitch ts;
		/// <summary>
		/// Public field read by every handler at call time; SetGame assigns it.
		/// </summary>
		public Game Game;
		public ReloadMessageManager(){
			// The lambdas capture this rather than the current Game value, so a Game set later is
			// seen. NotifyAISeatMessage is the only case that bypasses GameLogicController and
			// sets IsAI on Game.Players[PlayerId] directly, which throws NullReferenceException if
			// Game is still null.
			ts = new TypeSwitch()
				.Case<RequestPlaceTileMessage>(step => RequestPlaceTile(step.PlayerId, step.TileId, step.XPos, step.YPos, step.Orientation))
				.Case<RequestPurchaseMessage>(step=>RequestPurchase(step.PlayerId, step.FromPlayer, step.TileIndex))
				.Case<RequestSetPriceMessage>(step=>RequestSetPrice(step.PlayerId, step.Prices))
				.Case<NotifyAiTakeOverMessage>(step => RequestAITakeOver(step.PlayerId))
				.Case<NotifyAISeatMessage>(step => Game.Players[step.PlayerId].IsAI = true)
				.Case<NotifyEndTurnMessage>(step => RequestEndTurn(step.PlayerId))
				.Case<NotifySurrenderActionStreamMessage>(step=>RequestSurrender(step.SurrenderId));
		}

		/// <summary>
		/// Takes the message as object; which handler runs depends on its runtime type as matched
		/// by ts.
		/// </summary>
		public void HandleMessage(object concreteStreamMessage) {
			ts.Switch(concreteStreamMessage);
		}

		/// <summary>
		/// Passes this as the manager argument, so any callbacks the controller makes land on this
		/// class's methods.
		/// </summary>
		private void RequestAITakeOver(Guid playerId) {
		    GameLogicController.AITakeOver(Game, playerId, this);
		}

	    private void RequestSurrender(Guid surrenderId) {
	        GameLogicController.Surrender(Game, surrenderId, this);
	    }

	    /// <summary>
	    /// The Display and Interaction methods from here on have empty bodies; any call is accepted
	    /// and does nothing.
	    /// </summary>
	    public void DisplayPlacedTile(Guid playerId,int tileId, int xPos, int yPos, int orientation) {
			
		}

		public void DisplayVictory(List<Guid> scoreorder) {
			
		}

		public void DisplayIncome(Guid playerId, int totalincome, int newgold) {
			
		}

		public void DisplayPlayerTurnEnded(Guid playerId) {
			
		}

		public void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost) {
			
		}

		public void DisplayTileSaved(Guid playerId, int tileId) {
			
		}

		public void DisplayDraftedTiles(Guid playerId, List<int> tiles) {
			
		}

		public void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase) {
			
		}

		public void DisplaySetTilePrices(Guid playerId, List<int> prices) {
			
		}

		public void DisplayDiscardedTile(Guid playerId, int discardTileId) {
			
		}

		public void DisplayTileConnectedByRoadToCastle(Guid playerId, int tileId, int coordinateX, int coordinateY) {
			
		}

		public void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount) {
			
		}

		public void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects) {
			
		}

		public void DisplayCompletedRegion(Guid playerId, int regionid) {
			
		}

		public void DisplayEvaluatingScoringCard(int scoringcardIndex) {
			
		}

		public void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score) {
			
		}

		public void DisplayRegionScore(Guid playerId, int regionId, int score) {
			
		}

		public void DisplayScrollScoring(Guid playerId,int regionId, int fieldId, bool doubled) {
			
		}

		public void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score) {
			
		}

		public void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll) {}

		public void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score) {
			
		}

		public void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score) {
			
		}

		public void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes) {
			
		}

		public void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score) {
			
		}

		public void DisplayCastleRoadScore(Guid playerId, int tileId, int score) {
			
		}

		public void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score) {
			
		}

		public void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score) {
			
		}

		public void DisplayLargestSeaScore(Guid playerId, int regionId, int score) {
			
		}

		public void DisplayGoldToScoreEndgame(Guid playerId, int score) {
			
		}

		public void DisplayDiscardUnplacableTile(Guid playerId, int tileId) {
			
		}

		public void InteractionSetPricePhase(Guid playerId) {
			
		}

		public void InteractionPurchasingPhase(Guid playerId, bool reload) {
			
		}
		public void InteractionEndTurn(Guid playerId) {
			
		}

		public void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload) {
			
		}

		public void InteractionPlayerTurn(Guid playerId) {
			
		}

		/// <summary>
		/// Each public Request method forwards to the GameLogicController method of the same name,
		/// inserting Game first and this as the third argument.
		/// </summary>
		public void RequestEndTurn(Guid playerId) {
			GameLogicController.RequestEndTurn(Game, playerId, this);
		}

		public void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation) {
			GameLogicController.RequestPlaceTile(Game, playerId, this, tileId, xPos, yPos, orientation);
		}

		public void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex) {
			GameLogicController.RequestPurchase(Game, playerId, this,fromPlayer, tileIndex);
		}

		/// <summary>
		/// The prices list is passed on as received, without a copy.
		/// </summary>
		public void RequestSetPrice(Guid playerId, List<int> prices) {
			GameLogicController.RequestSetPrice(Game,playerId,this,prices);
		}

		public void DisplayAITakeOver(Guid userId) {}

		public void RequestUndo() {}

		/// <summary>
		/// Direct cast: a non-Game IBaseGameBase throws InvalidCastException, while null passes and
		/// leaves Game null.
		/// </summary>
		public void SetGame(IBaseGameBase game) {
			Game = (Game) game;
		}

		public void DisplayAIThinking(string message) {}
	}
}
