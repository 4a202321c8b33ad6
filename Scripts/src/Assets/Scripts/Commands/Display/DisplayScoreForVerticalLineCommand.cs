/*
 * Plays the vertical-line scoring display: the map switches to the scoring player's board, the
 * given tiles are highlighted with the score, and then the scoring highlight is cleared. The
 * returned promise resolves only after both animations finish.
 */
using Promises;
using System;
using System.Collections.Generic;
using _GarvoVoLibs;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Highlights the tiles of a scored vertical line and shows the score.
    /// </summary>
    public class DisplayScoreForVerticalLineCommand : ICommand
    {

        private Guid PlayerId;
        List<int> tileIds;
        int score;

        public DisplayScoreForVerticalLineCommand(Guid playerId, List<int> tileIds, int score)
        {
            this.PlayerId = playerId;
            this.tileIds = tileIds;
            this.score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                // Fewer than three tiles is only logged; the highlight still runs with whatever
                // tiles were given.
                if (this.tileIds.Count < 3)
                {
                    Db.LogError("Not three tiles!");
                }
                var game = GameHolder.Instance.GetCurrentGameData();
                // The highlight is switched on before the map switch and off only in the innermost
                // callback, so it stays up through both animations.
                ScoringController.Instance.ShowHighlight(true);
                MapController.Instance.SwitchAnimation(game.Data.Players[this.PlayerId], "vertical score").Done(() =>
                {
                    // Uses the same 0.4f value as the region score display.
                    MapController.Instance.HighlightTiles(this.PlayerId, tileIds, score, 0.4f).Done(() =>
                    {
                        ScoringController.Instance.ShowHighlight(false);
                        def.Resolve();
                    });
                });
            }
            catch (Exception e)
            {
                // Only exceptions thrown before the first callback land here; failures inside the
                // animation callbacks leave the promise pending.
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
