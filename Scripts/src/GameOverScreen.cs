/*
 * Runs the end-of-game screen: Start hides it and wires its buttons, GameOver plays the outro,
 * shows the scoring history and fades the screen in, and QuitClicked tears the finished game down.
 * GameOver returns a promise that resolves when the "Enter" transition completes. On quit,
 * multiplayer games are archived on the game hub, hotseat games lose their local save file, and
 * the replay is dropped if the player switched it off. Both paths end with the "Exit" transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Promises;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using UnityEngine.UI;
/// <summary>
/// <para>The <c>GameOverScreen</c> is appearing once the game ran to its end and shows the game result, including the scorebar.</para>
/// </summary>
public class GameOverScreen : zfMonoBehaviourSingleton<GameOverScreen> {
    public Toggle ReplayToggle;
    public Button RateButton;
    public Button QuitButton;

    /// <summary>
    /// Assigned in Start; GameOver and QuitClicked use it, so Start must run before either is
    /// called.
    /// </summary>
    private zfUGUITweener Tween;

    void Start() {
        Tween = GetComponent<zfUGUITweener>();
        Tween.StartTransition("Exit");
        RateButton.onClick.AddListener(RateUsClicked);
        QuitButton.onClick.AddListener(QuitClicked);
    }
	public Promise GameOver(List<Guid> scoreOrder) {
		Deferred def = new Deferred ();

        SoundManager.Instance.StopPlayingGameMusic();
        SoundManager.Instance.Play("Outro");

        // ShowRate defaults to 1; RateUsClicked stores 3, so after one rating the button stays
        // hidden in every later game.
        RateButton.gameObject.SetActive(PlayerPrefs.GetInt("ShowRate", 1) != 3);        

        var gd = GameHolder.Instance.GetCurrentGameData();

        // Only the two multiplayer game types offer keeping a replay.
        ReplayToggle.gameObject.SetActive(gd.Data.MetaGameInfos.GameType == GameType.MultiplayerAsynchrounous || gd.Data.MetaGameInfos.GameType == GameType.MultiplayerSynchrounous);
        
		ScoringHistoryController.Instance.Show (true);

        Tween.StartTransition("Enter", () => { 
            def.Resolve();
        });

		return def.Promise();
	}

    public void RateUsClicked()
    {
        UniRate.Instance.RateIfNetworkAvailable();
        PlayerPrefs.SetInt("ShowRate", 3);
        RateButton.gameObject.SetActive(false);
    }

    public void QuitClicked() {
        MainGameScreenManager.Instance.End_Reason = "match_completed";
        var gd = GameHolder.Instance.GetCurrentGameData();

        // CLEAN UP        
        // --------------------
        MainGameScreenManager.Instance.ToMainMenuClicked ();

        if (gd.Data.MetaGameInfos.GameType == GameType.MultiplayerAsynchrounous || gd.Data.MetaGameInfos.GameType == GameType.MultiplayerSynchrounous) {
            MessageManager.GameHub.ArchiveGame(new GuidSignal(gd.Data.Id));
            GameHolder.Instance.Games.Remove(gd.Data.Id);
        }

        if (gd.Data.MetaGameInfos.GameType == GameType.SinglePlayerHotseat) {
            GameHolder.Instance.Games.Remove(gd.Data.Id);
            var path = Application.persistentDataPath + "/games/";
            // Hotseat games are kept as local files, so the saved file is deleted as well, if any.
            if (File.Exists(path + gd.Data.Id + ".gam"))
                File.Delete(path + gd.Data.Id + ".gam");
        }

        // The replay is removed only when the toggle was shown (multiplayer) and left off; in
        // hotseat games the hidden toggle never triggers removal.
        if (ReplayToggle.gameObject.activeSelf && !ReplayToggle.isOn) {
            Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal("ixs", gd.Data.Id));
        }

        // Start transitions back
        Tween.StartTransition("Exit");
    }
}
