using garvoVo.Logic.IXS.Model;
using garvoVo.Logic.IXS.Model.Actions;

namespace garvoVo.Logic.IXS.Controller {

    public static partial class ActionController {

        /// <summary>
        /// An optional action changes nothing itself; the queue goes on with its follow-ups.
        /// </summary>
        private static void ExecuteOptionalAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            DoFollowupAction(action, game, activeplayer, messageManager);
        }

        private static void UndoOptionalAction(IXSActionBase action, Game game, Player activeplayer, IIXSMessageManager messageManager) {
            DoFollowupUndo(game, activeplayer, messageManager);
        }

        /// <summary>
        /// The player answered the optional action that waited for input: it is no longer pending
        /// and the queue goes on with its follow-ups.
        /// </summary>
        private static void CompleteOptionalAction(Game game, Player activeplayer, IIXSMessageManager messageManager) {
            IXSActionBase action = game.RoundDescription.ActionToComplete;
            game.RoundDescription.ActionToComplete = null;
            DoFollowupAction(action, game, activeplayer, messageManager);
        }
    }
}
