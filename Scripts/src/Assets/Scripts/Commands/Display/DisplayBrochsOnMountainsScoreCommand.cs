/*
 * Plays the mountain-brochs scoring animation for one player, then highlights one of that player's
 * regions with the score. The scoring highlight is on for the whole sequence, and the returned
 * promise resolves only after the region highlight finishes.
 */
using Promises;
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayBrochsOnMountainsScoreCommand : ICommand
    {
        private Guid PlayerId;
        private int regionId;
        private int score;

        public DisplayBrochsOnMountainsScoreCommand(Guid playerId, int regionId, int score)
        {
            this.PlayerId = playerId;
            this.regionId = regionId;
            this.score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();
                ScoringController.Instance.ShowHighlight(true);
                // The three steps run in a chain of callbacks, so the region highlight starts only
                // after the player animation finishes.
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "mountain brochs score", false).Done(() =>
                {
                    // regionId is used as the key into the player's own Regions, not a map-wide
                    // region list.
                    MapController.Instance.HighlightRegion(PlayerId, game.Data.Players[PlayerId].Regions[regionId], score, 0.4f).Done(() =>
                    {
                        ScoringController.Instance.ShowHighlight(false);
                        def.Resolve();
                    });
                });
                
            }
            catch (Exception e)
            {
                // Exceptions thrown while the chain is being set up, such as an unknown player id,
                // reject the promise.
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
