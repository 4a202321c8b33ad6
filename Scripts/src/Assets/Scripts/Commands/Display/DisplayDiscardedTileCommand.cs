using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// After the prices are paid, the tile a player marked for discard leaves that player's shop for
    /// the bag; the shown seat's own discard needs no shop.
    /// </summary>
    public class DisplayDiscardedTileCommand : ICommand
    {
        public Guid PlayerId { get; set; }
        public int TileId { get; set; }

        public DisplayDiscardedTileCommand(Guid playerId, int discardTileId)
        {
            this.PlayerId = playerId;
            this.TileId = discardTileId;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                // The prices are paid now, so the player's entry shows the gold that is left.
                var player = GameHolder.Instance.GetCurrentGameData().Data.Players[PlayerId];
                TurnOrderController.Instance.GetPlayerInfo(PlayerId).Setup(player, false);
                var shop = PlayerShopController.Instance.GetPlayerShop(PlayerId);
                // DiscardTile never resolves for a tile its shop does not hold.
                if (PlayerId != MainGameScreenManager.Instance.ActiveLocalPlayer && shop.GetTileShop(TileId) != null)
                {
                    shop.DiscardTile(TileId).Done(() => def.Resolve());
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
