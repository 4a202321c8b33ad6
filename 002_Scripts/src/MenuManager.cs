using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using UnityEngine;

/// <summary>
/// The IXS main menu.
/// </summary>
public class MenuManager : MenuManagerBase
{
    /// <summary>
    /// Extra menu backgrounds, hidden when a game starts; may be missing.
    /// </summary>
    public GameObject AdditionalBackgrounds;

    /// <summary>
    /// Starts a game on this device, as the menu's start button does: one seat per name, in seat
    /// order; a seat given an AI is a computer seat that AI plays, the others are played here.
    /// With AIHolder.AlwaysAI on, every seat is played here and its AI plays it. Without scoring
    /// tiles the game draws its cards from the seed.
    /// </summary>
    public void StartLocalGame(List<string> names, List<IAIObject<IIXSAI, Game>> ais, int seed, List<int> scoringTiles)
    {
        var seats = names.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
        var game = GameLogicController.CreateNewGame(GameType.SinglePlayerHotseat, Guid.NewGuid(), 30, seats, false, scoringTiles, seed, false, false);
        var gameData = new GameData<Game, Player, Statistics> { Data = game, IsLocal = true, AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid>() };
        AIHolder.Instance.AIs.Clear();
        for (int i = 0; i < seats.Count; i++)
        {
            if (ais[i] != null)
            {
                AIHolder.Instance.AIs[i] = ais[i];
            }
            (ais[i] == null || AIHolder.Instance.AlwaysAI ? gameData.LocalPlayers : gameData.AiPlayers).Add(seats[i].Id);
        }
        AIHolder.Instance.InitAIs(game, true);
        GameHolder.Instance.Games[game.Id] = gameData;
        MessageManager.Instance.Enqueue(new DisplayReadyToPlayCommand(game.Id));
    }
}
