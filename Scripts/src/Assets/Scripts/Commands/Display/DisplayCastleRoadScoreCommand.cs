/*
 * Plays the road scoring animation for one player, then highlights the single scored tile with its
 * score. The highlight stays on throughout, and the promise resolves after the tile highlight
 * ends.
 */
using Promises;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayCastleRoadScoreCommand : ICommand
    {
        private Guid PlayerId;
        private int tileId;
        private int score;

        public DisplayCastleRoadScoreCommand(Guid playerId, int tileId, int score)
        {
            this.PlayerId = playerId;
            this.tileId = tileId;
            this.score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();
                ScoringController.Instance.ShowHighlight(true);
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "road score", false).Done(() =>
                {
                    // The one tile id is wrapped in a list because HighlightTiles takes a list;
                    // the last argument here is 0.6f, against 0.4f in the region highlight.
                    MapController.Instance.HighlightTiles(PlayerId, new List<int>() { tileId }, score, 0.6f).Done(() =>
                    {
                        ScoringController.Instance.ShowHighlight(false);
                        def.Resolve();
                    });
                });
            }
            catch (Exception e)
            {
                // Only failures while the chain is being built, such as an unknown player id,
                // reach this rejection.
                def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

    }
}
