using System;
using System.Collections.Generic;
using Promises;
using garvoVo.Logic.IXS.Model;
using _GarvoVoLibs;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Starts a player's pricing: AI players decide on a pool thread, the active local player gets
    /// the pricing display and the end-turn button and resolves once it has sent its prices, and
    /// anyone else resolves at once.
    /// </summary>
    public class InteractionSetPricePhaseCommand : ICommand
    {
        private Guid playerId;

        public InteractionSetPricePhaseCommand(Guid pId)
        {
            this.playerId = pId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                // The game waits here for every price, so the screen can show its round and numbers.
                var game = GameHolder.Instance.GetCurrentGameData();
                TurnOrderController.Instance.UpdateInfos();
                ScoringController.Instance.ShowRound(game.Data.CurrentRoundIndex, game.Data.GamePhase);
                // Same AI test as in the other phase commands; && binds tighter than ||.
                if (game.IsLocal && game.AiPlayers.Contains(this.playerId) || AIHolder.Instance.AlwaysAI && game.LocalPlayers.Contains(this.playerId))
                {
                    int playernumber = game.Data.PlayerGuidsSorted.IndexOf(this.playerId);
                    TurnOrderController.Instance.GetPlayerInfo(this.playerId).ShowWaitingIndicator(true);
                    MessageManager.Instance.RunAI(o =>
                    {
                        try
                        {
                            AIHolder.Instance.SelectedAI(playernumber, game.Data).AI.DoSetPricePhase(game.Data, MessageManager.Instance, this.playerId);
                        }
                        catch (Exception e)
                        {
                            Db.LogException(e.Message, e);
                        }
                    });
                    def.Resolve();
                }
                else if (this.playerId == MainGameScreenManager.Instance.ActiveLocalPlayer && game.LocalPlayers.Contains(this.playerId))
                {
                    // The pricing opens with the first two tiles at 1 gold and the third discarded,
                    // which every player can afford at the start of a round.
                    CommerceController.Instance.UpdateData(game.Data.Players[this.playerId], false);
                    CommerceController.Instance.ShowPricingDisplay(new List<int> { 1, 1, -1 }, false).Done(() =>
                    {
                        ActionPromptController.Instance.ShowActionPrompt(GamePhase.SetPricePhase);
                        EndTurnButton.Instance.ActivatePricing(this.playerId);
                        TurnOrderController.Instance.SetInteraction(true);
                        TurnOrderController.Instance.WaitForPlayers();
                        SoundManager.Instance.Play("TurnStart");
                        // The next prompt waits for these prices, so that a hot seat hands the
                        // view on only after them.
                        CommerceController.Instance.PricesSent().Done(() => def.Resolve());
                    });
                }
                else
                {
                    def.Resolve();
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
