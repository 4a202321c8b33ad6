/*
 * Sets up replays for this game's types. CreateGameData builds a new local game from the replay
 * data's player order, profiles and saved additional data, and the base command takes it from
 * there. The extra start animation returns the HUD update promise directly.
 */
using Assets.Scripts.Commands.Display;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using System;
using System.Collections.Generic;
using _GarvoVoLibs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.Controllers;

public class DisplayReplayGameCommand : Assets.Scripts.Commands.DisplayReplayGameCommandBase<Game,Player,Statistics>
{
    public DisplayReplayGameCommand(GameReplayData data) : base(data)
    {
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        return MainGameScreenManager.Instance.UpdateHUDInfos();
    }

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        var players = new List<PlayerIdNamePic>();
        // Players are added in PlayerOrder, and each id is looked up in PlayerDict for its name
        // and picture.
        foreach (var playerid in this.data.PlayerOrder)
        {
            players.Add(new PlayerIdNamePic() { Id = playerid, ImageUrl = this.data.PlayerDict[playerid].ProfilePic, Name = this.data.PlayerDict[playerid].Name });
        }
        // The replay's additional data must be IXSAdditionalData, or the cast throws.
        var adgame = (IXSAdditionalData)this.data.AdditionalGameData;
        // Created as GameType.Replay, with 30 passed in the turn-time position. It is marked
        // local, with empty AI and local player lists.
        var g = new GameData<Game, Player, Statistics>() { Data = GameLogicController.CreateNewGame(GameType.Replay, this.data.GameId, 30, players, adgame.Wanderer, adgame.ScoringTiles, adgame.RandomSeed, adgame.AsyncAIPriceing, adgame.AsyncAIConstruction, false), IsLocal = true, AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid>() };
        // Only the replay's version is carried into the network info.
        g.Data.NetworkGameInfos = new NetworkGameInfos(){Version = this.data.Version};
        return g;
    }
}
