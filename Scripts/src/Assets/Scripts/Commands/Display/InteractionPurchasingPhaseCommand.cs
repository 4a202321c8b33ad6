/*
 * Starts one player's purchasing phase after snapshotting all player data. AI players get their
 * purchasing logic handed to MessageManager.RunAI, and the promise resolves straight away. The
 * active local player, or one that SetActiveLocalPlayer accepts, gets their tiles and commerce
 * panel, then the map animation, zoom and an action prompt; the promise resolves when that
 * animation ends. Everyone else sees the active local player's board with a waiting indicator on
 * the buyer, and the promise resolves after a fixed timer. With reload set, both UI branches also
 * rebuild the shops and reopen every other player's shop with its pricing.
 */
using System;
using Promises;
using garvoVo.Logic.IXS.Model;

using System.Threading;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.IXS;
using garvoVo.Logic.IXS.AI;
using _GarvoVoLibs;

namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    /// <summary>
    /// Starts a purchasing phase in one of three ways: AI work for AI players, full shop UI for the
    /// active local player, or a waiting view for anyone else.
    /// </summary>
    public class InteractionPurchasingPhaseCommand : ICommand
    {
        private Guid playerId;
        /// <summary>
        /// When true, the UI branches rebuild the pricing display and all player shops, as after a
        /// restored game.
        /// </summary>
        private bool reload;

        public InteractionPurchasingPhaseCommand(Guid pId, bool reload)
        {
            this.playerId = pId;
            this.reload = reload;
        }

        public Promise<Exception> Execute()
        {

            var def = new Deferred<Exception>();


            try
            {
                // Player data is stored before any branch, so every path starts from the same
                // stored state.
                DataHolder.Instance.StoreAllPlayers();
                var game = GameHolder.Instance.GetCurrentGameData();

                // If this lookup throws, the catch rejects the promise before any branch runs.
                var player = game.Data.Players[playerId];

                // && binds tighter than ||, so this means AI players in a local game, or any local
                // player while AlwaysAI is on; such players take the AI path even if they are also
                // local.
                if (game.IsLocal &&game.AiPlayers.Contains(this.playerId) || AIHolder.Instance.AlwaysAI && game.LocalPlayers.Contains(this.playerId))
                {

                    // In tutorial state 2 the AI is not started, yet the promise still resolves.
                    if (MainGameScreenManager.Instance.Tutorial == 2)
                    {
                    }
                    else
                    {
                        // With no local players, the watched AI's commerce panel is refreshed.
                        if (game.LocalPlayers.Count == 0 && MainGameScreenManager.Instance.ActiveLocalPlayer == playerId)
                        {

                            CommerceController.Instance.UpdateData(game.Data.Players[playerId], false);

                        }

                        // Computed here rather than inside the callback, so the AI work gets a
                        // fixed number; IndexOf gives -1 if the player is not in the sorted list.
                        int playernumber = game.Data.PlayerGuidsSorted.IndexOf(this.playerId);
                        // The indicator goes on before the AI starts, and nothing in this command
                        // turns it off.
                        TurnOrderController.Instance.GetPlayerInfo(this.playerId).ShowWaitingIndicator(true);
                        // The callback fetches the current game data again when it runs, instead
                        // of using the game captured above; AI errors are only logged, so the
                        // promise never sees them.
                        MessageManager.Instance.RunAI(o =>
                        {
                            try
                            {
                                AIHolder.Instance.SelectedAI(playernumber,
                                    GameHolder.Instance.GetCurrentGameData().Data)
                                    .AI.DoPurchasingPhase(GameHolder.Instance.GetCurrentGameData().Data,
                                    MessageManager.Instance, this.playerId);
                            }
                            catch (Exception e)
                            {
                                Db.LogException(e.Message, e);
                            }
                        });
                    }

                    // Resolves without waiting for the AI, and also in tutorial state 2 where no
                    // AI work starts.
                    def.Resolve();
                }
                else if (playerId == MainGameScreenManager.Instance.ActiveLocalPlayer || MainGameScreenManager.Instance.SetActiveLocalPlayer(this.playerId, true, string.Empty, false))
                {
                    // Reached when the player is already the active local player, or else when
                    // SetActiveLocalPlayer, called only in that case because || short-circuits,
                    // returns true.
                    ScoringController.Instance.UpdateAvailableScoring();

                    TileSlotController.Instance.SpawnTiles(player, true, false).Done(() =>
                    {

                        // The commerce panel is filled only after the player's tiles have spawned.
                        CommerceController.Instance.UpdateData(player, false);
                        if (reload)
                        {
                            CommerceController.Instance.ShowPricingDisplay(player.TilePrices, true);
                            PlayerShopController.Instance.Setup();
                            PlayerShopController.Instance.UpdateShops(true);
                            // Other players' shops are opened in the order that GetNextPlayerOrder
                            // gives for this player, skipping the player.
                            var playerOrder = game.Data.GetNextPlayerOrder(playerId);

                            for (int i = 0; i < playerOrder.Count; i++)
                            {
                                if (playerOrder[i] != this.playerId)
                                {
                                    var p = game.Data.Players[playerOrder[i]];

                                    var tileShop = PlayerShopController.Instance.GetPlayerShop(playerOrder[i]);

                                    // tileShop and p are declared inside the loop body, so each
                                    // callback shows pricing on its own shop; the loop does not
                                    // wait for any shop to open.
                                    tileShop.ShowShop().Done(() =>
                                    {
                                        tileShop.ShowPricing(p, true);

                                    });
                                }
                            }

                        }

                        // The command stays pending until this map animation ends; the shop
                        // openings above are not waited for.
                        MapController.Instance.SwitchAnimation(game.Data.Players[playerId], "purchase").Done(() =>
                        {
                            MapZoom.Instance.ZoomToManual();
                            TurnOrderController.Instance.UpdateInfos();

                            SoundManager.Instance.Play("TurnStart");

                        

                            // The end-turn button is armed for this player before the prompt is
                            // picked.
                            EndTurnButton.Instance.ActivatePurchase(this.playerId, Guid.Empty, -1);


                            // min starts above the player's gold; prices of 0 or less are ignored.
                            // With 5 gold and other prices {0, 7, 3}, min becomes 3.
                            int min = player.Gold + 1;

                            for (int i = 0; i < game.Data.PlayerGuidsSorted.Count; i++)
                            {
                                if (game.Data.PlayerGuidsSorted[i] != playerId)
                                {
                                    var otherPlayer = game.Data.Players[game.Data.PlayerGuidsSorted[i]];

                                    for (int j = 0; j < otherPlayer.TilePrices.Count; j++)
                                    {
                                        // The test is strictly below min, so with 0 gold min
                                        // starts at 1, no positive price can be below it, and the
                                        // waiting prompt always follows.
                                        if (otherPlayer.TilePrices[j] > 0 && otherPlayer.TilePrices[j] < min)
                                        {
                                            min = otherPlayer.TilePrices[j];
                                        }
                                    }
                                }
                            }

                            // No other player offers a positive price within the player's gold, so
                            // the prompt for that case is shown.
                            if (min > player.Gold)
                            {
                                ActionPromptController.Instance.ShowActionPrompt(GamePhase.WaitingForPlayers);

                            }
                            else
                            {
                                ActionPromptController.Instance.ShowActionPrompt(GamePhase.PurchasingPhase);
                            }

                        
                            // Turn order and scoring input are enabled only after the prompt has
                            // been chosen.
                            TurnOrderController.Instance.SetInteraction(true);
                            ScoringController.Instance.SetInteraction(true);

                            // Purchase setup waits half a second after the promise has already
                            // resolved.
                            Run.After(0.5f, () =>
                            {
                                PlayerShopController.Instance.SetupPurchase(true, playerId);
                            });

                            
                            // Resolves inside the animation callback, so the tile spawn and map
                            // switch have both finished by now.
                            def.Resolve();
                        });

                        




                    });

                }
                else
                {
                    // Spawns the active local player's tiles, not the buyer's, and passes reload
                    // through, so the viewer keeps their own board while another player buys.
                    TileSlotController.Instance.SpawnTiles(
                        game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer], true, reload).Done(() =>
                        {

                            if (reload)
                            {
                                // The reload rebuild here mirrors the active-player branch, but
                                // for the active local player's data and prices.
                                CommerceController.Instance.UpdateData(
                                    game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer], false);
                                CommerceController.Instance.ShowPricingDisplay(
                                    game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer].TilePrices,
                                    true);
                                PlayerShopController.Instance.Setup();
                                PlayerShopController.Instance.UpdateShops(true);
                                // This branch walks PlayerOrder, whereas the active-player branch
                                // uses GetNextPlayerOrder.
                                var playerOrder = game.Data.PlayerOrder;

                                for (int i = 0; i < playerOrder.Count; i++)
                                {
                                    if (playerOrder[i] != MainGameScreenManager.Instance.ActiveLocalPlayer)
                                    {
                                        var p = game.Data.Players[playerOrder[i]];

                                        var tileShop = PlayerShopController.Instance.GetPlayerShop(playerOrder[i]);

                                        // Pricing for each shop is shown only once that shop's
                                        // ShowShop promise completes.
                                        tileShop.ShowShop().Done(() =>
                                        {
                                            tileShop.ShowPricing(p, true);

                                        });
                                    }
                                }

                            }

                            // The waiting indicator marks the buying player, while the board shown
                            // belongs to the active local player.
                            TurnOrderController.Instance.GetPlayerInfo(this.playerId).ShowWaitingIndicator(true);
                            TurnOrderController.Instance.SetInteraction(true);
                            ScoringController.Instance.SetInteraction(true);
                        });
                    // Resolves on a fixed 0.75 s timer, whether or not tile spawning has finished.
                    Run.After(0.75f, () =>
                    {
                        def.Resolve();
                    });
                }

            }
            catch (Exception e)
            {
                // Only exceptions thrown before the first deferred callback reach this catch; a
                // throw inside a Done or Run.After callback leaves the promise unresolved.
                def.Reject(e);
            }

            // Returned before any animation runs; callers chain on it to learn when the phase
            // start is finished.
            return def.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
