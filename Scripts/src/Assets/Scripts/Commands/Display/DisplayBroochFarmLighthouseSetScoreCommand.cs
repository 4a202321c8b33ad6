/*
 * Plays the three-set scoring animation for one player, then awards the score in steps of 5
 * points, one step per set, spaced out in time. A final timer turns the highlight off and resolves
 * the promise after the last step.
 */
using _GarvoVoLibs;
using Promises;
using System;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayBroochFarmLighthouseSetScoreCommand : ICommand
    {
        private Guid PlayerId;
        private int score;

        public DisplayBroochFarmLighthouseSetScoreCommand(Guid playerId, int score)
        {
            this.PlayerId = playerId;
            this.score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                var game = GameHolder.Instance.GetCurrentGameData();
                ScoringController.Instance.ShowHighlight(true);
                MapController.Instance.SwitchAnimation(game.Data.Players[PlayerId], "3 set score", false).Done(() =>
                {
                    // Integer division: a score of 17 gives 3 sets, and the remaining 2 points are
                    // never shown.
                    var numOfSets = score / 5;
                    Db.LogWarning("Found " + numOfSets + " sets. Gain " + score + " points.");
                    float delay = 0;
                    // Each set is scheduled at a growing delay; with a GUIMovementDuration of 0.4
                    // the sets fire at 0, 1 and 2 seconds, and delay ends at 3.
                    for (int i = 0; i < numOfSets; i++)
                    {
                        Run.After(delay, () =>
                        {
                            ScoringController.Instance.GainScoreFromCard(PlayerId, 5);
                        });
                        delay += ParameterHolder.Instance.GUIMovementDuration * 2.5f;
                    }

                    // Runs one step after the last set; with a score under 5 there are no sets and
                    // it runs at a delay of 0.
                    Run.After(delay, () =>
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
