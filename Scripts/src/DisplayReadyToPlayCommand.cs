/*
 * Fills in the hooks of the generic ready-to-play command for this game: hiding extra menu
 * backgrounds, starting the game through GameControllerBridge, and refreshing the HUD. Starting
 * the game also sets the first turn deadline from the server time.
 */
using Assets.Scripts.Bridges;
using garvoVo.Logic.IXS.Model;
using Promises;

public class DisplayReadyToPlayCommand : Assets.Scripts.Commands.DisplayReadyToPlayCommandBase
{

    public DisplayReadyToPlayCommand(System.Guid gameid) : base(gameid)
    {
    }

    protected override Promise StartGameAnimation()
    {
        
        var def = new Deferred();
        MainGameScreenManager.Instance.UpdateHUDInfos().Done(() => def.Resolve());
        return def.Promise();
    }

    protected override void AdditionalSetup()
    {
        // The backgrounds are hidden only when that object exists.
        if (((MenuManager)MenuManager.Instance).AdditionalBackgrounds != null)
        {
            ((MenuManager)MenuManager.Instance).AdditionalBackgrounds.SetActive(false);
        }
    }

    protected override Promise StartGame()
    {
        var def = new Deferred();
        GameControllerBridge.StartGame(GameHolder.Instance.Games[gameId].Data, MessageManager.Instance);
        // Set after the game logic has started: a server time T plus a TimeForTurn of D gives a
        // due time of T + D.
        GameHolder.Instance.Games[gameId].Data.MetaGameInfos.NextTurnDueTime = ServerTimeHolder.Instance.Time + GameHolder.Instance.Games[gameId].Data.MetaGameInfos.TimeForTurn;
        // This HUD update is not awaited, so StartGame resolves at once; StartGameAnimation waits
        // for its own update.
        MainGameScreenManager.Instance.UpdateHUDInfos();
        def.Resolve();
        return def.Promise();
    }
}
