using garvoVo.Logic.IXS.Model;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The players' final scores of an ended game, shown in the score panel.
    /// </summary>
    public class ScoresManager : zfMonoBehaviourSingleton<ScoresManager>
    {
        /// <summary>
        /// Lays out the score panel for the game, which must be the current one.
        /// </summary>
        public void Init(Game game, bool reload)
        {
            ScoringHistoryController.Instance.Setup();
        }
    }
}
