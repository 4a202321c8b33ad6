#region

using System;
using System.Collections.Generic;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.IXS.Model.Preconditions;

#endregion

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    /// Link between the engine and a player, human or computer: Display methods report events,
    /// Interaction methods ask for a decision, Request methods send a decision back.
    /// </summary>
    public interface IIXSMessageManager : IMessageManagerBase
    {
        /// <summary>
        ///   Display message that selected player is playing automatically now.
        /// </summary>
        /// <param name="userId"> </param>
        void DisplayAITakeOver(Guid userId);

        /// <summary>
        ///   Display, that player playerId has placed a tile
        /// </summary>
        /// <param name="playerId"> Id of player </param>
        /// <param name="tileId"> Id of tile </param>
        /// <param name="xPos"> x position of tile </param>
        /// <param name="yPos"> y position of tile </param>
        /// <param name="orientation"> Orientation of tile </param>
        void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation);

        /// <summary>
        ///   Display Victory by playerId
        /// </summary>
        void DisplayVictory(List<Guid> scoreorder);

        /// <summary>
        ///   Display tile is drafted/selected to the drafting area
        /// </summary>
        void DisplayDraftedTiles(Guid playerId, List<int> tiles);

        /// <summary>
        ///   Display namewindow for setting prices on pieces. Was included in DisplayDraftedTiles
        /// </summary>
        void DisplaySetTilePrices(Guid playerId, List<int> prices);

        /// <summary>
        /// Displays that the player has started a new round
        /// </summary>
        /// <param name="playerId">The playerId whose turn has started</param>
        /// <param name="round">The round</param>
        /// <param name="phase">The name of the phase</param>
        void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase);

        /// <summary>
        ///   Display for a player the income
        /// </summary>
        /// <param name="playerId"> Player which income was get </param>
        /// <param name="byamount"> Amount the income was increased by </param>
        /// <param name="newamount"> New amount </param>
        void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount);

        /// <summary>
        ///   Displays the base income for a player
        /// </summary>
        /// <param name="playerId">The player this is for</param>
        /// <param name="totalincome">The base income</param>
        /// <param name="newgold">Gold after all income has been applied</param>
        void DisplayIncome(Guid playerId, int totalincome, int newgold);

        /// <summary>
        ///   Display a player has ended his turn
        /// </summary>
        void DisplayPlayerTurnEnded(Guid playerId);

        /// <summary>
        ///   Display tilePurchased
        /// </summary>
        void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost);

        /// <summary>
        ///   Display a tile that is to keep for next round
        /// </summary>
        void DisplayTileSaved(Guid playerId, int tileId);

        /// <summary>
        ///   Display that a tile is connected by road to the castle
        /// </summary>
        void DisplayTileConnectedByRoadToCastle(Guid playerId, int tileId, int coordinateX, int coordinateY);

        /// <summary>
        ///   Display all landscapeobjects that are new
        /// </summary>
        void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects);

        /// <summary>
        ///   Display that region is finished
        /// </summary>
        void DisplayCompletedRegion(Guid playerId, int regionid);

        /// <summary>
        ///   Display evaluating a landscapecard
        /// </summary>
        void DisplayEvaluatingScoringCard(int scoringcardIndex);

        /// <summary>
        ///   Display getting score for connected castle road
        /// </summary>
        void DisplayCastleRoadScore(Guid playerId, int tileId, int score);

        /// <summary>
        ///   Display player can move with wanderer
        /// </summary>
        void InteractionPlayerTurn(Guid playerId);

        #region Score Card Display

        /// <summary>
        ///   Shows the score for the given player and the given score
        /// </summary>
        void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score);

        /// <summary>
        /// Display region score for landscape type
        /// </summary>
        /// <param name="playerId">The player that has completed the region</param>
        /// <param name="regionId">The id of the region that has been completed</param>
        /// <param name="score">The score the player gets for the region</param>
        void DisplayRegionScore(Guid playerId, int regionId, int score);

        /// <summary>
        /// Display scoring for scrolls near a region
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="regionId">The region the scroll is near</param>
        /// <param name="fieldId">The id of the field</param>
        /// <param name="doubled">If the scroll counted twice because a wanderer was near</param>
        void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled);

        /// <summary>
        /// Display scoring for broch farm lighthouse card
        /// </summary>
        /// <param name="playerId">The playerId</param>
        /// <param name="score">The score the player gets</param>
        void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score);

        /// <summary>
        /// Display scoring for amount of a ressource
        /// </summary>
        /// <param name="playerId">The playerId</param>
        /// <param name="ressourcetype">The type of ressource for this scoring</param>
        /// <param name="ressourceamount">The amount of ressource the player has</param>
        /// <param name="score">The score that will be added</param>
        /// <param name="isScroll">Indicates if this is a scroll</param>
        void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll);

        /// <summary>
        /// Earns score for brochs on mountains
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="regionId">The id of the region</param>
        /// <param name="score">The score</param>
        void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score);

        /// <summary>
        /// Display scoring for most cattle/sheep/whisky
        /// </summary>
        /// <param name="playerId">The Id of player</param>
        /// <param name="rank">The rank the users was in ressource</param>
        /// <param name="score">The score the user gets</param>
        void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score);

        /// <summary>
        /// Display score for a player for a farm scoring
        /// </summary>
        /// <param name="playerId">The player for which the score is for</param>
        /// <param name="scoreforfarm">The score for this event</param>
        /// <param name="fieldindexes">The indexes of all fields that get this score</param>
        void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes);

        /// <summary>
        /// Display score for a cattle on the castle Road
        /// </summary>
        /// <param name="playerId">The player for which the score is for</param>
        /// <param name="tileId">The tile id for which the player gets the score</param>
        /// <param name="score">The score for this event</param>
        void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score);

        /// <summary>
        /// Display scoring for a ship lighthouse on same water region
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="regionId">The id of the water region</param>
        /// <param name="score">The score for this event</param>
        void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score);

        /// <summary>
        /// Displays the score for a scoring card of vertical line
        /// </summary>
        /// <param name="playerId">The player this is for</param>
        /// <param name="score">The score</param>
        void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score);

        /// <summary>
        /// Displays the largest sea scoring
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="regionId">The id of the region</param>
        /// <param name="score">The score for this area</param>
        void DisplayLargestSeaScore(Guid playerId, int regionId, int score);

        /// <summary>
        /// Displays the gold to score at the end of game
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="score">The score the player gets from his gold</param>
        void DisplayGoldToScoreEndgame(Guid playerId, int score);

        /// <summary>
        /// Displays a message that the AI is thinking/waiting
        /// </summary>
        /// <param name="message">The message</param>
        void DisplayAIThinking(string message);

        /// <summary>
        /// Displays that a tile has been discarded because it has been impossible
        /// to place it
        /// </summary>
        /// <param name="playerId">The Id of the player this is for</param>
        /// <param name="tileId">The tile that has been discarded</param>
        void DisplayDiscardUnplacableTile(Guid playerId, int tileId);

        #endregion

        #region Interaction

        /// <summary>
        /// Asks the player to set prices; the answer comes back through RequestSetPrice.
        /// </summary>
        void InteractionSetPricePhase(Guid playerId);

        /// <summary>
        /// The reload flag asks for the request to be shown again.
        /// </summary>
        void InteractionPurchasingPhase(Guid playerId, bool reload);

        void InteractionEndTurn(Guid playerId);

        /// <summary>
        /// tilesToPlace lists the tile ids that still have to be placed this turn.
        /// </summary>
        void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload);

        void DisplayDiscardedTile(Guid playerId, int discardTileId);

        #endregion

        #region Requests

        void RequestEndTurn(Guid playerId);

        /// <summary>
        /// A negative xPos is among the placement choices the opponents produce.
        /// </summary>
        void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation);

        /// <summary>
        /// A negative tileIndex stands for the wanderer among the purchasing choices.
        /// </summary>
        void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex);

        /// <summary>
        /// Takes one entry per drafted slot, with -1 for the wanderer slot.
        /// </summary>
        void RequestSetPrice(Guid playerId, List<int> prices);

        /// <summary>
        ///   Tells the engine that the last turn needs to be undone
        /// </summary>
        void RequestUndo();

        #endregion
    }
}
