using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.IXS.Model;
using Promises;

/// <summary>
/// The game screen: which local seat it shows (the hot-seat view), which phase it shows, the
/// snapshot of the game at the first local turn of each phase, and the tutorial's state.
/// </summary>
public class MainGameScreenManager : zfMonoBehaviourSingleton<MainGameScreenManager>
{
    /// <summary>
    /// The menu's transitions: Exit while a game is on screen, Enter back in the menu.
    /// </summary>
    public zfUGUITweener MenuTweener;

    /// <summary>
    /// The kind of guided game (TutorialType as int), or -1 for a free game.
    /// </summary>
    public int Tutorial = -1;
    public int TutorialStep;

    /// <summary>
    /// The number of the tutorial's steps (its texts are the terms tut000, tut001, ...).
    /// </summary>
    public int TutorialSteps = 14;

    /// <summary>
    /// The tutorial's steps that wait for a click in the game (a player's entry, End Turn), not on
    /// its box: the box does not block the game then.
    /// </summary>
    private static readonly int[] TutorialActionSteps = { 6, 7, 13 };

    /// <summary>
    /// The phase of the last snapshot.
    /// </summary>
    public GamePhase lastSave = GamePhase.None;
    public Game LastStadium;
    public string End_Reason;

    private GamePhase shownPhase = GamePhase.None, phaseShownBefore = GamePhase.None;
    private Game shownGame;

    public Guid ActiveLocalPlayer { get; private set; }

    public bool InTutorial
    {
        get { return Tutorial > -1; }
    }

    /// <summary>
    /// Shows the seat's view if it is a local seat; with no local seat, the first seat shown stays.
    /// Returns whether the shown seat changed.
    /// </summary>
    public bool SetActiveLocalPlayer(Guid playerId, bool instantUpdate, string reason, bool animate = true)
    {
        var local = GameHolder.Instance.GetCurrentGameData().LocalPlayers;
        if (local.Count > 0 ? playerId == ActiveLocalPlayer || !local.Contains(playerId) : ActiveLocalPlayer != Guid.Empty)
        {
            // A refused hand-over shows nothing: the phase checked for it is not used up.
            shownPhase = phaseShownBefore;
            return false;
        }
        ActiveLocalPlayer = playerId;
        phaseShownBefore = shownPhase;
        return true;
    }

    /// <summary>
    /// The seats in turn from the one the screen goes to after a seat's turn ended: the next seat
    /// played here that the rules await, unless they still await the shown seat's construction;
    /// else the shown seat.
    /// </summary>
    public List<Guid> NextSeats(Guid ended)
    {
        var gameData = GameHolder.Instance.GetCurrentGameData();
        var game = gameData.Data;
        var awaited = game.GetNextPlayerOrder(ended).Where(id => gameData.LocalPlayers.Contains(id) && game.AwaitingInputFromPlayers.Contains(id)).ToList();
        var next = awaited.Count == 0 || game.GamePhase == GamePhase.ConstructionPhase && awaited.Contains(ActiveLocalPlayer) ? ActiveLocalPlayer : awaited[0];
        return game.GetNextPlayerOrder(game.GetPriorPlayerOrder(next)[0]);
    }

    /// <summary>
    /// Whether the screen already shows the phase; from now on it does, unless the hand-over it is
    /// checked for is refused. A purchase never counts as shown: each seat handed the screen in it
    /// is shown the others' shops anew.
    /// </summary>
    public bool CheckGamePhase(GamePhase phase)
    {
        bool shown = shownPhase == phase && phase != GamePhase.PurchasingPhase;
        phaseShownBefore = shownPhase;
        shownPhase = phase;
        return shown;
    }

    /// <summary>
    /// The first time the current game is shown, the menu leaves and the screen is set up for it:
    /// no seat shown yet (outside pricing, where no turn's start picks it, a game held by the server
    /// shows its first seat played here), the seats' entries, the shops, the scoring strip, the maps, the score
    /// panel, the help layer and, in a tutorial, its step; resolves when the menu has left. Later calls change nothing, as the numbers on the
    /// screen change through the commands that show them.
    /// </summary>
    public Promise UpdateHUDInfos()
    {
        var def = new Deferred();
        var gameData = GameHolder.Instance.GetCurrentGameData();
        var game = gameData.Data;
        if (game == shownGame)
        {
            def.Resolve();
            return def.Promise();
        }
        shownGame = game;
        ActiveLocalPlayer = !gameData.IsLocal && game.GamePhase != GamePhase.SetPricePhase ? gameData.LocalPlayers.FirstOrDefault() : Guid.Empty;
        shownPhase = lastSave = GamePhase.None;
        TurnOrderController.Instance.Setup();
        PlayerShopController.Instance.Setup();
        ScoringController.Instance.Setup();
        MapController.Instance.Setup(game);
        ScoringHistoryController.Instance.Setup();
        CommerceController.Instance.Hide();
        HelpLayer.Instance.Setup();
        if (InTutorial)
        {
            TutorialScreenManager.Instance.Show(TutorialStep, TutorialSteps, !TutorialActionSteps.Contains(TutorialStep), true);
        }
        MenuTweener.StartTransition("Exit", () => def.Resolve());
        return def.Promise();
    }

    /// <summary>
    /// The tutorial's next step shows; after its last step the tutorial's box leaves and the
    /// tutorial ends as its exit does, back in the menu.
    /// </summary>
    public void AdvanceTutorial()
    {
        TutorialStep++;
        if (TutorialStep < TutorialSteps)
        {
            TutorialScreenManager.Instance.Show(TutorialStep, TutorialSteps, !TutorialActionSteps.Contains(TutorialStep), true);
        }
        else
        {
            TutorialScreenManager.Instance.Hide();
            ToMainMenuClicked();
        }
    }

    /// <summary>
    /// Back to the menu; a tutorial ends there, and what its game still waits for is dropped.
    /// </summary>
    public void ToMainMenuClicked()
    {
        Tutorial = -1;
        MessageManager.Instance.Clear();
        MenuTweener.StartTransition("Enter");
    }

    /// <summary>
    /// Opens the game-over screen with the players by final score.
    /// </summary>
    public void DisplayEndGame()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        GameOverScreen.Instance.GameOver(game.PlayerGuidsSorted.OrderByDescending(id => game.Players[id].Score).ToList());
    }
}
