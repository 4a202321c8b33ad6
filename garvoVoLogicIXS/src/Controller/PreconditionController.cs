/*
 * Checks an action's preconditions against the game, one at a time in list order.
 * CheckAllPreconditions stops at the first one that fails. EvaluatePrecondition dispatches by type
 * and decides whether a failure throws or only returns false.
 */
using System;
using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;
using garvoVo.Logic.IXS.Model.Preconditions;

namespace garvoVo.Logic.IXS.Controller
{
    public partial class PreconditionController
    {
        public static bool CheckAllPreconditions(IXSActionBase action, Game game, Player player, bool justchecking)
        {
            foreach (var precondition in action.Preconditions)
            {
                // An action with an empty precondition list passes.
                if (!EvaluatePrecondition(precondition, game, player, justchecking)) return false;
            }
            return true;
        }

        public static bool EvaluatePrecondition(PreconditionBase precondition, Game game, Player activePlayer, bool justchecking)
        {
            bool retval;

            switch (precondition.Type)
            {
                case PreconditionType.CanAffordPrice:
                    retval = EvaluateCanAffordPricePrecondition(precondition, game, activePlayer);
                    break;
                case PreconditionType.CanPlaceTile:
                    retval = EvaluateCanPlaceTilePrecondition(precondition, game, activePlayer);
                    break;
                default:
                    throw new Exception("Unknown Precondition:" + precondition.Type);
            }
            // A failure throws unless the precondition is Unblocked or the caller is only
            // checking; unknown types throw in either case.
            if (!retval && !precondition.Unblocked && !justchecking)
            {
                throw new Exception("Precondition: " + precondition.Type + " Blocked!");
            }
            return retval;
        }

    }
}
