/*
 * Ends the game on screen. It re-enables interaction on the turn-order and scoring panels, hides
 * the scoreboard and hands the final player order to the game-over screen. The promise resolves
 * when that screen's own promise completes.
 */
using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    class DisplayVictoryCommand : ICommand
    {

        /// <summary>
        /// Player ids in the order given by the caller, passed unchanged to GameOver.
        /// </summary>
        public List<Guid> ScoreOrder { get; set; }
        public DisplayVictoryCommand(List<Guid> scoreOrder)
        {
            this.ScoreOrder = scoreOrder;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                TurnOrderController.Instance.SetInteraction(true);
                ScoringController.Instance.SetInteraction(true);

                TurnOrderController.Instance.HideScoreBoard();

                GameOverScreen.Instance.GameOver(this.ScoreOrder).Done(() =>
                    {
                        def.Resolve();
                    }
                );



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
