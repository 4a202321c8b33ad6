using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// The scoring strip marks the card that is scored next; the scores that follow count for it.
    /// </summary>
    public class DisplayEvaluatingScoringCardCommand : ICommand
    {
        public int ScoringCardIndex { get; set; }

        public DisplayEvaluatingScoringCardCommand(int scoringcardIndex)
        {
            this.ScoringCardIndex = scoringcardIndex;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                ScoringController.Instance.EvaluateCard(ScoringCardIndex);
                def.Resolve();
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
