/*
 * Plays the cattle road scoring animation for one player, then highlights the bull icon on one
 * tile. The scoring highlight is on during the sequence, and the returned promise resolves once
 * the icon highlight completes.
 */
using Promises;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayCattleOnCastleRoadScoreCommand : ICommand
    {
        private Guid PlayerId;
        private int tileId;
        private int score;

        public DisplayCattleOnCastleRoadScoreCommand(Guid playerId, int tileId, int score)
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
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "cattle road score", false).Done(() =>
                {
                    // The tile list and icon-type list are parallel, one entry each, so the bull
                    // icon on tileId is highlighted.
                    MapController.Instance.HighlightIcons(PlayerId, new List<int>() { tileId }, new List<MapIcon.IconType>() { MapIcon.IconType.Bull }, 2).Done(() =>
                    {
                        ScoringController.Instance.ShowHighlight(false);
                        def.Resolve();
                    });
                });
            }
            catch (Exception e)
            {
                // Failures during setup, such as a player id missing from Players, reject the
                // promise instead of throwing.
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
