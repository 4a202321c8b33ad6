/*
 * Highlights the four tiles of a scored square on a player's map and shows the score. Execute
 * turns the scoring highlight on and looks up the four tile ids from positions in the player's
 * tile list. It then switches the map to the square-score animation and, once that is done,
 * highlights those tiles with the score. Finally it turns the scoring highlight off and resolves.
 */
using System;
using System.Collections.Generic;
using Promises;
using garvoVo.BaseLogic;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayTileSquareScoreCommand : ICommand
    {
        private Guid PlayerId;
        /// <summary>
        /// These four fields are positions in the player's Tiles list, not tile ids; each is mapped
        /// through LandscapeTiles to get the id passed to the map.
        /// </summary>
        private int topleftindex;
        private int toprightindex;
        private int bottomleftindex;
        private int bottomrightindex;
        private int score;

        public DisplayTileSquareScoreCommand(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score)
        {
            this.PlayerId = playerId;
            this.topleftindex = topleftindex;
            this.toprightindex = toprightindex;
            this.bottomleftindex = bottomleftindex;
            this.bottomrightindex = bottomrightindex;
            this.score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();

                ScoringController.Instance.ShowHighlight(true);
                // The list order is top-left, top-right, bottom-left, bottom-right.
                List<int> tileIds = new List<int>();
                // An unknown player id or an out-of-range position throws here and rejects the
                // promise.
                var player = game.Data.Players[PlayerId];
                tileIds.Add(game.Data.LandscapeTiles[player.Tiles[topleftindex]].Id);
                tileIds.Add(game.Data.LandscapeTiles[player.Tiles[toprightindex]].Id);
                tileIds.Add(game.Data.LandscapeTiles[player.Tiles[bottomleftindex]].Id);
                tileIds.Add(game.Data.LandscapeTiles[player.Tiles[bottomrightindex]].Id);
    
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "square score").Done(() =>
                {
                    // The highlight starts only after the animation switch has finished.
                    MapController.Instance.HighlightTiles(PlayerId, tileIds, this.score, 0.45f).Done(() =>
                    {
                        ScoringController.Instance.ShowHighlight(false);
                        def.Resolve();
                    });
                });
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
