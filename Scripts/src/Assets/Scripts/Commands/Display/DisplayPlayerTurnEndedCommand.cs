/*
 * Shows on screen that a player has ended their turn. Outside pricing, it also moves a shared,
 * hot-seat style screen on to the next seat. The constructor records the phase when the command is
 * created. Execute marks the player ready, then asks the screen manager for the next seats. If the
 * shown seat changes, it covers the screen with a blend, rebuilds the map, tiles and shops for the
 * current phase, and uncovers the screen. The promise resolves once the blend hides, or at once
 * when no switch happens.
 */
using System;
using Promises;
using _GarvoVoLibs;
using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayPlayerTurnEndedCommand : ICommand
    {
        public DisplayPlayerTurnEndedCommand(Guid playerId)
        {
            PlayerId = playerId;
            // The phase of the turn that ended: when the command runs, the rules may have moved on.
            turnPhase = GameHolder.Instance.GetCurrentGameData().Data.GamePhase;
        }
        public Guid PlayerId { get; set; }
        /// <summary>
        /// Read only in Execute, where it decides whether the command stops after marking the
        /// player ready.
        /// </summary>
        private readonly GamePhase turnPhase;

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Db.Log($"<<<<<<< Player: {PlayerId} is done");
                var game = GameHolder.Instance.GetCurrentGameData();
                // Other seats get a ready mark on their turn-order entry; the seat currently shown
                // loses its active commerce marker instead.
                if (PlayerId != MainGameScreenManager.Instance.ActiveLocalPlayer)
                {
                    TurnOrderController.Instance.GetPlayerInfo(PlayerId).ShowPlayerReady();

                }
                else
                {
                    CommerceController.Instance.SetActiveMarker(false);

                }
                // Runs after either branch, so the readiness check always follows the visual mark.
                TurnOrderController.Instance.CheckReady(PlayerId);
                // When the ended turn was a pricing turn, no seat switch happens and the promise
                // resolves right after the ready marks.
                if (turnPhase == GamePhase.SetPricePhase)
                {
                    def.Resolve();
                    return def.Promise();
                }

                // Index 0 of the returned order is the player the screen goes to; the rest are used
                // to refresh the other players' shops.
                var nextPlayerIds = MainGameScreenManager.Instance.NextSeats(PlayerId);
                // The next seat's player is read once, before any callback runs, so all the
                // closures below share this object.
                var nextPlayer = game.Data.Players[nextPlayerIds[0]];
                Db.Log($"<<<<<<< Next Player: {nextPlayerIds[0]} {game.Data.GamePhase}");
                // instantUpdate is true when CheckGamePhase returns false for the current phase.
                // It is passed to SetActiveLocalPlayer, SpawnTiles and the pricing and shop
                // displays, and it gates the shop refresh in purchasing.
                var instantUpdate = !MainGameScreenManager.Instance.CheckGamePhase(game.Data.GamePhase);
                // SetActiveLocalPlayer reports whether the shown seat changed; when it returns
                // false, the command resolves at once without any animation.
                if (MainGameScreenManager.Instance.SetActiveLocalPlayer(nextPlayerIds[0], instantUpdate, "end phase"))
                {
                    EndTurnButton.Instance.Deactivate();
                    // Show(true) covers the screen, and every case below ends with Show(false)
                    // before resolving. The code inside these callbacks runs after Execute has
                    // returned, so it is outside the try/catch.
                    HotSeatBlend._.Show(true).Done(() =>
                    {
                        // Switches on the phase as it is now, which can differ from turnPhase
                        // recorded at construction.
                        switch (game.Data.GamePhase)
                        {
                            case GamePhase.SetPricePhase:
                                PlayerShopController.Instance.Setup();
                                HotSeatBlend._.Show(false).Done(() => def.Resolve());
                                break;
                            case GamePhase.PurchasingPhase:
                                // The purchasing steps are chained in order: map animation, then
                                // tile spawn, then commerce data, then pricing and shops when
                                // instantUpdate is true, then the blend hides.
                                MapController.Instance.SwitchAnimation(nextPlayer, "swap players").Done(() =>
                                {
                                    TileSlotController.Instance.SpawnTiles(nextPlayer, instantUpdate).Done(() =>
                                    {
                                        CommerceController.Instance.UpdateData(nextPlayer);
                                        if (instantUpdate)
                                        {
                                            CommerceController.Instance.ShowPricingDisplay(nextPlayer.TilePrices, instantUpdate);
                                            // The shops show the other seats' tiles, not this seat's.
                                            PlayerShopController.Instance.UpdateShops(instantUpdate);
                                            // Starts at 1 because index 0 is the seat now shown.
                                            // For example, an order [B, C, A] shows B and opens
                                            // C's and A's shops with their prices. These ShowShop
                                            // promises are not awaited before the blend hides.
                                            for (var i = 1; i < nextPlayerIds.Count; i++)
                                            {
                                                var player = game.Data.Players[nextPlayerIds[i]];
                                                var tileShop = PlayerShopController.Instance.GetPlayerShop(nextPlayerIds[i]);
                                                tileShop.ShowShop().Done(() =>
                                                {
                                                    tileShop.ShowPricing(player, instantUpdate);
                                                });
                                            }
                                        }
                                        HotSeatBlend._.Show(false).Done(() => def.Resolve());
                                    });
                                });
                                break;
                            case GamePhase.ConstructionPhase:
                                // The seat builds on its own map.
                                MapController.Instance.SwitchAnimation(nextPlayer, "swap players");
                                // Unlike purchasing, the map animation here is not awaited, so
                                // tile spawning starts at once.
                                TileSlotController.Instance.SpawnTiles(nextPlayer, instantUpdate).Done(() =>
                                {
                                    TileSlotController.Instance.StartConstruction(true);
                                    CommerceController.Instance.UpdateData(nextPlayer);
                                    // Starts from 0 and skips the shown seat by comparing ids
                                    // rather than by index; the ShowShop calls are not awaited.
                                    for (var i = 0; i < nextPlayerIds.Count; i++)
                                    {
                                        if (nextPlayerIds[i] != nextPlayer.Id)
                                        {
                                            var tileShop = PlayerShopController.Instance.GetPlayerShop(nextPlayerIds[i]);
                                            tileShop.ShowShop();
                                        }
                                    }
                                    HotSeatBlend._.Show(false).Done(() => def.Resolve());
                                });
                                break;
                            default:
                                // Other phases rebuild nothing; they only uncover the screen after
                                // Run.After(1, ...).
                                Run.After(1, () => HotSeatBlend._.Show(false).Done(() => def.Resolve()));
                                break;
                        }
                    });
                }
                else
                {
                    def.Resolve();
                }


            }
            catch (Exception e)
            {
                // Only exceptions thrown before Execute returns reach this handler.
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
