using System;
using Promises;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// The rules turn to one player: the scoring strip shows the round and the map switches to that
    /// player, whose scoring board opens in a round's scoring; resolves when both are shown.
    /// </summary>
    public class DisplayFocusPlayerCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int Round { get; set; }
        public GamePhase Phase { get; set; }

        public DisplayFocusPlayerCommand(Guid playerId, int round, GamePhase phase)
        {
            this.PlayerId = playerId;
            this.Round = round;
            this.Phase = phase;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                ScoringController.Instance.ShowRound(Round, Phase);
                var map = MapController.Instance.SwitchAnimation(GameHolder.Instance.GetCurrentGameData().Data.Players[PlayerId], "focus");
                if (Phase == GamePhase.ScoringPhase)
                {
                    // In a round's scoring the player's entry opens its board of the round's cards.
                    var board = TurnOrderController.Instance.GetPlayerInfo(PlayerId).SetupScoreBoard(Round);
                    map.Done(() => board.Done(() => def.Resolve()));
                }
                else
                {
                    map.Done(() => def.Resolve());
                }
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
