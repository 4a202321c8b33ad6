using System.Linq;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Preconditions;

namespace garvoVo.Logic.IXS.Controller
{
    public partial class PreconditionController
    {
        /// <summary>
        /// The player's gold covers the prices the player set on their own tiles, which they pay
        /// when prices resolve.
        /// </summary>
        private static bool EvaluateCanAffordPricePrecondition(PreconditionBase precondition, Game game, Player player)
        {
            return player.TilePrices.Where(price => price > 0).Sum() <= player.Gold;
        }

        /// <summary>
        /// At least one of the player's tiles to place has a legal place on the board.
        /// </summary>
        private static bool EvaluateCanPlaceTilePrecondition(PreconditionBase precondition, Game game, Player player)
        {
            return TileController.GetAllChoices(game, player.Id, player.TilesToPlace).Any(order => order.XPos >= 0);
        }
    }
}
