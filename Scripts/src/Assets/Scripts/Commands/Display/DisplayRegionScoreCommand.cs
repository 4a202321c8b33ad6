/*
 * Plays the score highlight for one region of one player's map. It turns the scoring highlight on
 * and runs the map switch animation to that player. Then it highlights the region with its score
 * and turns the highlight off. The promise resolves only after both animations finish. An
 * exception thrown before the animations start rejects it.
 */
using System;
using Promises;
using garvoVo.Logic.Base.garvoVoMessaging;
using _GarvoVoLibs;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayRegionScoreCommand : ICommand
    {
        private Guid PlayerId;
        private int regionId;
        private int score;

        public DisplayRegionScoreCommand(Guid playerId, int regionId, int score)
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
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId],"region score").Done(() =>
                {

                    // regionId indexes the player's Regions, and .4f is passed as the highlight
                    // call's fourth argument.
                    MapController.Instance.HighlightRegion(PlayerId, game.Data.Players[PlayerId].Regions[regionId], score, .4f).Done(() =>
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
            return string.Empty;
        }
    }
}
