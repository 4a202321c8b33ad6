using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.AI
{
    /// <summary>
    /// Message manager of an AI's simulation copy: requests run the rules on the copy, turns end
    /// at once, and each decision the copy asks for goes back to the thinking AI when one is set.
    /// Nothing is prompted while the copy is stopped.
    /// </summary>
    public class AIMessageManager : AITestMessageManager
    {
        public IIXSAI Ai;

        private readonly Stack<PriorOrdersSnapshot> priorOrders = new Stack<PriorOrdersSnapshot>();

        public void RequestAIStopContinuing()
        {
            game.StopContinuing = true;
        }

        public void RequestAIResumeContinuing()
        {
            game.StopContinuing = false;
        }

        public override void RequestEndTurn(Guid playerId)
        {
            GameLogicController.RequestEndTurn(game, playerId, this);
        }

        /// <summary>
        /// Ends the turn at once. Copies (but play-by-mail ones) prompt nobody to build, so the next
        /// awaited builder is asked here.
        /// </summary>
        public override void InteractionEndTurn(Guid playerId)
        {
            if (game.StopContinuing) return;
            // Every awaited turn is ended, oldest first: on a copy nobody ends those it was made with.
            while (!game.StopContinuing && game.AwaitingEndTurnFromPlayers.Count > 0) RequestEndTurn(game.AwaitingEndTurnFromPlayers[0]);
            if (game.MetaGameInfos.GameType != garvoVo.BaseLogic.BaseModel.GameType.PlayByMail && game.GamePhase == GamePhase.ConstructionPhase && game.AwaitingInputFromPlayers.Count > 0)
            {
                Guid next = game.AwaitingInputFromPlayers[0];
                InteractionConstructionPhase(next, new List<int>(game.Players[next].TilesToPlace), false);
            }
        }

        public override void InteractionSetPricePhase(Guid playerId)
        {
            if (Ai != null && !game.StopContinuing) Ai.DoSetPricePhase(game, this, playerId);
        }

        public override void InteractionPurchasingPhase(Guid playerId, bool reload)
        {
            if (Ai != null && !game.StopContinuing) Ai.DoPurchasingPhase(game, this, playerId);
        }

        public override void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload)
        {
            if (Ai != null && !game.StopContinuing) Ai.DoConstructionPhase(game, this, playerId, tilesToPlace);
        }

        /// <summary>
        /// Commits the player's pending placements on the copy so that its board can be valued;
        /// UndoPriorConstructionOrders takes back the latest such commit.
        /// </summary>
        public void PlacePriorConstructionOrders(Guid playerId)
        {
            priorOrders.Push(new PriorOrdersSnapshot(game, game.Players[playerId]));
            TileController.DoAllPlacementOrders(game.Players[playerId], game, this);
        }

        public void UndoPriorConstructionOrders()
        {
            priorOrders.Pop().Restore(game);
        }

        /// <summary>
        /// What committing one player's placements changes: the tiles, the pool, the region
        /// counter and that player's board.
        /// </summary>
        private class PriorOrdersSnapshot
        {
            private readonly Player player;
            private readonly int nextRegionId;
            private readonly List<int> unplacedTiles;
            private readonly List<LandscapeTile> tiles;
            private readonly List<int> tilesToPlace;
            private readonly Dictionary<int, Region> regions;
            private readonly List<IXSActionBase> roundScoringActions;
            private readonly List<int> tileList;
            private readonly byte[] board;
            private readonly int whiskyIncome;
            private readonly List<int> whiskyTiles;
            private readonly List<KeyValuePair<int, byte>> placementOrders;
            private readonly int[] landscapeObjects;
            private readonly int largestAreaBuilt;

            public PriorOrdersSnapshot(Game game, Player player)
            {
                this.player = player;
                nextRegionId = game.NextRegionId;
                unplacedTiles = new List<int>(game.UnplacedTiles);
                tiles = game.LandscapeTiles.Select(t => new LandscapeTile(t)).ToList();
                tilesToPlace = new List<int>(player.TilesToPlace);
                regions = ActionController.CopyRegionDictionary(player.Regions);
                roundScoringActions = new List<IXSActionBase>(player.RoundScoringActions);
                tileList = new List<int>(player.TileList);
                board = (byte[])player.Tiles.Clone();
                whiskyIncome = player.WhiskyIncome;
                whiskyTiles = new List<int>(player.WhiskyTiles);
                placementOrders = new List<KeyValuePair<int, byte>>(player.TilePlacementOrders);
                landscapeObjects = (int[])player.LandscapeObjects.Clone();
                largestAreaBuilt = player.Stats.LargestAreaBuilt;
            }

            public void Restore(Game game)
            {
                game.NextRegionId = nextRegionId;
                game.UnplacedTiles = unplacedTiles;
                for (int i = 0; i < tiles.Count; i++) game.LandscapeTiles[i] = tiles[i];
                player.TilesToPlace = tilesToPlace;
                player.Regions = regions;
                player.RoundScoringActions = roundScoringActions;
                player.TileList = tileList;
                player.Tiles = board;
                player.WhiskyIncome = whiskyIncome;
                player.WhiskyTiles = whiskyTiles;
                player.TilePlacementOrders = placementOrders;
                player.LandscapeObjects = landscapeObjects;
                player.Stats.LargestAreaBuilt = largestAreaBuilt;
            }
        }
    }
}
