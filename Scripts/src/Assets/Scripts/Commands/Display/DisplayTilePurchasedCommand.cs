/*
 * Plays the on-screen result of one player buying a tile from another. It returns a promise that
 * resolves once the animations finish. Execute first decides whether any display is needed. If so,
 * after the GUI movement delay it moves the tile between the two players' slot data and refreshes
 * the pricing display. It then chains the shop preview, the tile animation and the token
 * animation, each started only in the previous one's Done callback. The shop is deactivated at the
 * end, and the promise resolves 0.1 seconds later.
 */
using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    using garvoVo.BaseLogic;

    public class DisplayTilePurchasedCommand : ICommand
    {
        public Guid BuyingplayerId { get; set; }
        /// <summary>
        /// Player who gives up the tile; Guid.Empty means there is no seller and the whole display
        /// is skipped.
        /// </summary>
        public Guid FromplayerId { get; set; }
        public int PieceId { get; set; }
        public int Cost { get; set; }

        public DisplayTilePurchasedCommand(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
        {
            this.BuyingplayerId = buyingplayerId;
            this.FromplayerId = fromplayerId;
            this.PieceId = pieceId;
            this.Cost = cost;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                // Skipped when the local player bought the tile (not a watched AI in a game without
                // local players) or there is no seller; then the promise resolves at once.
                if ((BuyingplayerId != MainGameScreenManager.Instance.ActiveLocalPlayer || GameHolder.Instance.GetCurrentGameData().LocalPlayers.Count == 0)
                    && FromplayerId != Guid.Empty)
                {
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        var pInfo = TurnOrderController.Instance.GetPlayerInfo(this.BuyingplayerId);

                        // Slot data changes before any animation starts: the tile is removed from
                        // the seller first, then added to the buyer.
                        DataHolder.Instance.RemoveTileFromSlot(this.FromplayerId, PieceId);
                        DataHolder.Instance.AddTileToSlots(this.BuyingplayerId, PieceId);

                        var game = GameHolder.Instance.GetCurrentGameData();

                        // The prices shown are those of the active local player, not of the buyer
                        // or the seller.
                        CommerceController.Instance.ShowPricingDisplay(
                            game.Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer].TilePrices,
                            true);

                        // Each step starts in the Done of the one before, so preview, tile move
                        // and token transfer play strictly in sequence.
                        pInfo.ShowShopPreview(Cost).Done(() =>
                        {
                            TileAnimationHelper.Instance.BuyTile(this.BuyingplayerId, this.FromplayerId, this.PieceId).Done(
                                () =>
                                {
                                    TokenAnimationHelper.Instance.BuyTile(this.BuyingplayerId, this.FromplayerId,
                                        this.PieceId, this.Cost).Done(() =>
                                        {
                                            PlayerShopController.Instance.DeactivateShop();

                                            // Resolution waits 0.1 seconds after the shop closes,
                                            // so the next command starts only after that pause.
                                            Run.After(0.1f, () =>
                                            {
                                                def.Resolve();
                                            });
                                        }
                                        );
                                }
                                );
                        });
                    });
                } else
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
            return string.Empty;
        }
    }
}
