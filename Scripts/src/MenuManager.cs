using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Commands.Display;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Newtonsoft.Json;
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
    /// tiles the game draws its cards from the seed. The game's save starts with what it is made
    /// from: its rules version and creation data.
    /// </summary>
    public void StartLocalGame(List<string> names, List<IAIObject<IIXSAI, Game>> ais, int seed, List<int> scoringTiles)
    {
        var seats = names.Select(name => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = name }).ToList();
        var game = GameLogicController.CreateNewGame(GameType.SinglePlayerHotseat, Guid.NewGuid(), 30, seats, false, scoringTiles, seed, false, false);
        var creation = new IXSAdditionalData { GameType = GameType.SinglePlayerHotseat, GameId = game.Id, TurnTimeInMinutes = 30, SortedPlayerNamePairs = seats, ScoringTiles = scoringTiles, RandomSeed = seed };
        Directory.CreateDirectory(Path.GetDirectoryName(MessageManager.SavePath(game.Id)));
        game.NetworkGameInfos.AdditionalGameData = creation;
        File.WriteAllText(MessageManager.SavePath(game.Id), JsonConvert.SerializeObject(game.NetworkGameInfos, MessageManager.SaveFormat) + "\n");
        Seat(game.Id, seats, ais).Data = game;
        AIHolder.Instance.InitAIs(game, true);
        MessageManager.Instance.Enqueue(new DisplayReadyToPlayCommand(game.Id));
    }

    /// <summary>
    /// Starts the tutorial, as the menu's tutorial button does: a local game as StartLocalGame
    /// starts it, in tutorial mode from its first step.
    /// </summary>
    public void StartTutorial(List<string> names, List<IAIObject<IIXSAI, Game>> ais, int seed)
    {
        MainGameScreenManager.Instance.Tutorial = (int)TutorialType.Tutorial;
        MainGameScreenManager.Instance.TutorialStep = 0;
        StartLocalGame(names, ais, seed, null);
    }

    /// <summary>
    /// Reopens a game saved on this device, as the menu's continue does: it is rebuilt from its
    /// save, and the given AIs play their seats as at its start.
    /// </summary>
    public void ContinueLocalGame(Guid gameId, List<IAIObject<IIXSAI, Game>> ais)
    {
        var messages = ReadSave(gameId, out var infos);
        Seat(gameId, ((IXSAdditionalData)infos.AdditionalGameData).SortedPlayerNamePairs, ais);
        var game = new Game { Id = gameId, NetworkGameInfos = infos };
        MessageManager.Instance.Enqueue(new DisplayReloadGameV2Command(game, true) { Messages = messages });
    }

    /// <summary>
    /// Opens a game that the game's server holds, as the menu's game list does: the server's copy
    /// for this client comes through the hub and shows where it stands. The given seats are played
    /// here, each prompted if the game awaits it; the server plays the others.
    /// </summary>
    public void OpenServerGame(Guid gameId, List<Guid> seats)
    {
        MessageManager.GameHub.GetGame(new GuidSignal(gameId)).Done(reply =>
        {
            var game = reply.Game;
            var mm = MessageManager.Instance;
            GameHolder.Instance.Games[gameId] = new GameData<Game, Player, Statistics> { AiPlayers = new List<Guid>(), LocalPlayers = seats };
            mm.Received(reply.Messages);
            mm.Enqueue(new DisplayReloadGameCommand(game, false));
            if (game.MetaGameInfos.GameEnded)
            {
                mm.DisplayVictory(game.PlayerGuidsSorted.OrderByDescending(id => game.Players[id].Score).ToList());
            }
            foreach (var id in game.AwaitingInputFromPlayers.Where(seats.Contains))
            {
                mm.InteractionPlayerTurn(id);
                if (game.GamePhase == GamePhase.SetPricePhase) mm.InteractionSetPricePhase(id);
                else if (game.GamePhase == GamePhase.PurchasingPhase) mm.InteractionPurchasingPhase(id, true);
                else mm.InteractionConstructionPhase(id, new List<int>(game.Players[id].TilesToPlace), true);
            }
        });
    }

    /// <summary>
    /// Replays a finished game, as the menu's replays do: what it is built from and its recorded
    /// stream come from its save on this device, or else from the server's archive, and play on
    /// screen to the game-over screen.
    /// </summary>
    public void ReplayGame(Guid gameId)
    {
        var mm = MessageManager.Instance;
        if (!File.Exists(MessageManager.SavePath(gameId)))
        {
            MessageManager.GameHub.GetReplay(new GuidSignal(gameId)).Done(reply =>
                mm.Enqueue(new DisplayReplayGameCommand(reply.Data) { Messages = reply.Messages, ReplayMessageManager = mm }));
            return;
        }
        var messages = ReadSave(gameId, out var infos);
        var creation = (IXSAdditionalData)infos.AdditionalGameData;
        var data = new GameReplayData
        {
            GameId = gameId, Version = infos.Version, PlayerOrder = creation.SortedPlayerNamePairs.Select(p => p.Id).ToList(), AdditionalGameData = creation,
            PlayerDict = creation.SortedPlayerNamePairs.ToDictionary(p => p.Id, p => new ReplayPlayerInfo { Name = p.Name, ProfilePic = p.ImageUrl })
        };
        mm.Enqueue(new DisplayReplayGameCommand(data) { Messages = messages, ReplayMessageManager = mm });
    }

    /// <summary>
    /// A game's save on this device: what it is made from (its first line), and its stream.
    /// </summary>
    private static List<garvoVoMessageBase> ReadSave(Guid gameId, out NetworkGameInfos infos)
    {
        var lines = File.ReadAllLines(MessageManager.SavePath(gameId));
        infos = JsonConvert.DeserializeObject<NetworkGameInfos>(lines[0], MessageManager.SaveFormat);
        return lines.Skip(1).Select(line => JsonConvert.DeserializeObject<garvoVoMessageBase>(line, MessageManager.SaveFormat)).ToList();
    }

    /// <summary>
    /// Registers a local game's seats: the AI objects by seat number, and which seats the AI plays.
    /// </summary>
    private GameData<Game, Player, Statistics> Seat(Guid gameId, List<PlayerIdNamePic> seats, List<IAIObject<IIXSAI, Game>> ais)
    {
        var gameData = new GameData<Game, Player, Statistics> { IsLocal = true, AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid>() };
        AIHolder.Instance.AIs.Clear();
        for (int i = 0; i < seats.Count; i++)
        {
            if (ais[i] != null)
            {
                AIHolder.Instance.AIs[i] = ais[i];
            }
            (ais[i] == null || AIHolder.Instance.AlwaysAI ? gameData.LocalPlayers : gameData.AiPlayers).Add(seats[i].Id);
        }
        GameHolder.Instance.Games[gameId] = gameData;
        return gameData;
    }
}
