using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Adds a score that the map does not highlight (most resources, scrolls, farm animals, ship
    /// and lighthouse regions, the largest sea, gold at the end) to the player's entry, then waits
    /// one GUI step so the change can be seen.
    /// </summary>
    public class DisplayEarnScoreCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int Score { get; set; }

        public DisplayEarnScoreCommand(Guid playerId, int score)
        {
            this.PlayerId = playerId;
            this.Score = score;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                ScoringController.Instance.GainScoreFromCard(PlayerId, Score);
                Run.After(ParameterHolder.Instance.GUIMovementDuration, () => def.Resolve());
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
