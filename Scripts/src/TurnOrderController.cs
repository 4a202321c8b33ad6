using System;
using UnityEngine;

/// <summary>
/// The player list of the game screen: one PlayerStatsController per seat, in the game's seat
/// order, and whether the player may use the HUD.
/// </summary>
public class TurnOrderController : zfMonoBehaviourSingleton<TurnOrderController>
{
    [SerializeField]
    private PlayerStatsController[] players;

    public bool InteractionAllowed { get; private set; }

    public PlayerStatsController GetPlayerInfo(Guid playerId)
    {
        return players[GameHolder.Instance.GetCurrentGameData().Data.PlayerGuidsSorted.IndexOf(playerId)];
    }

    public void SetInteraction(bool allowed)
    {
        InteractionAllowed = allowed;
    }

    /// <summary>
    /// Shows one entry per seat of the current game, with its player's picture, gold and score, and
    /// hides the entries left over.
    /// </summary>
    public void Setup()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        for (int i = 0; i < players.Length; i++)
        {
            players[i].gameObject.SetActive(i < game.PlayerGuidsSorted.Count);
            if (i < game.PlayerGuidsSorted.Count)
            {
                players[i].Init();
                players[i].Setup(game.Players[game.PlayerGuidsSorted[i]], true);
                players[i].Interactable = true;
            }
        }
    }

    /// <summary>
    /// Shows each seat's gold and score as the game holds them.
    /// </summary>
    public void UpdateInfos()
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        foreach (var id in game.PlayerGuidsSorted)
        {
            GetPlayerInfo(id).Setup(game.Players[id], false);
        }
    }

    public void HideScoreBoard()
    {
        foreach (var player in players)
        {
            player.HideScoreBoard();
        }
    }

    /// <summary>
    /// Marks the other awaited seats as thinking.
    /// </summary>
    public void WaitForPlayers()
    {
        foreach (var id in GameHolder.Instance.GetCurrentGameData().Data.AwaitingInputFromPlayers)
        {
            if (id != MainGameScreenManager.Instance.ActiveLocalPlayer)
            {
                GetPlayerInfo(id).ShowWaitingIndicator(true);
            }
        }
    }

    /// <summary>
    /// Once no seat is awaited any more, clears every seat's waiting or ready status.
    /// </summary>
    public void CheckReady(Guid playerId)
    {
        if (GameHolder.Instance.GetCurrentGameData().Data.AwaitingInputFromPlayers.Count == 0)
        {
            foreach (var player in players)
            {
                player.ShowWaitingIndicator(false);
            }
        }
    }
}
