// Plain stand-in of the game's server: it holds games by id, loads a game's rules only through the
// hooks GameLogicControllerBase declares, applies each player's end turn, plays the AI seats and
// records each game's stream; Answer takes the clients' hub calls. No network, no accounts, no storage.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.Mechanics.Achievements;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.Server
{
    /// <summary>
    /// The server's message manager of one game: what the game's own message interface needs of
    /// a server (it records the requests into the stream), plus what the server asks of it.
    /// </summary>
    public interface IServerMessageManager<TGame> : IMessageManagerBase
    {
        /// <summary>Joins the manager to its game and to the stream its requests go into.</summary>
        void Join(TGame game, Action<garvoVoMessageBase> record);

        /// <summary>
        /// While true, requests come from the server's AI and are applied to the game before they
        /// are recorded; otherwise the end-turn type switch has applied them and they are only recorded.
        /// </summary>
        bool AIActing { get; set; }

        /// <summary>Marks a seat that the server's AI plays from the start, and records it in the stream.</summary>
        void SetAI(Guid playerId);

        /// <summary>An AI seat the game awaits input (or, with endTurn, an end turn) from; Guid.Empty if none.</summary>
        Guid AwaitedAI(bool endTurn);

        void Surrender(Guid playerId);
    }

    /// <summary>Holds games and calls the server hooks of their rules as the game's server does.</summary>
    public class GameServer<TGame, TPlayer, TStats, TMessageManager>
        where TGame : IBaseGameBase, new()
        where TMessageManager : IServerMessageManager<TGame>, new()
    {
        private class Held
        {
            public CustomGameDescription Description;
            public TGame Game;
            public TMessageManager Manager;
            public IBaseAi AI;
            public readonly List<garvoVoMessageBase> Stream = new List<garvoVoMessageBase>();
        }

        private readonly GameLogicControllerBase<TGame, TPlayer, TStats> controller;
        private readonly Action<TGame, TGame> copy;
        private readonly Dictionary<Guid, Held> games = new Dictionary<Guid, Held>();
        private readonly HashSet<Guid> archive = new HashSet<Guid>();
        private readonly object gate = new object();

        /// <summary>The server of the given rules; copy overwrites its second game with a copy of its first.</summary>
        public GameServer(GameLogicControllerBase<TGame, TPlayer, TStats> controller, Action<TGame, TGame> copy)
        {
            this.controller = controller;
            this.copy = copy;
        }

        /// <summary>The player's achievements, as the achievements hub answers them (no accounts: one player).</summary>
        public AchievementInfo Achievements = new AchievementInfo();

        /// <summary>
        /// Creates and starts a game; the seats in serverAIs are the server's AI from the start, the
        /// seats in casualAIs are handed to the AI through SetCasualAIPlayers (recorded as
        /// take-overs). Returns the game's id.
        /// </summary>
        public Guid CreateGame(CustomGameDescription gd, List<Guid> casualAIs = null, List<Guid> serverAIs = null)
        {
            lock (gate)
            {
                var held = new Held { Description = gd, Game = controller.CreateNewGame(gd), Manager = new TMessageManager() };
                held.Game.NetworkGameInfos.AdditionalGameData = gd.AdditionalGameData;
                held.Manager.Join(held.Game, m => Record(held, m));
                games[held.Game.Id] = held;
                foreach (var id in serverAIs ?? new List<Guid>()) held.Manager.SetAI(id);
                controller.StartGame(held.Game, held.Manager);
                if (casualAIs != null && casualAIs.Count > 0)
                {
                    controller.SetCasualAIPlayers(held.Game, casualAIs, held.Manager);
                    foreach (var id in casualAIs) Record(held, new NotifyAiTakeOverMessage(id));
                }
                RunAIs(held);
                return held.Game.Id;
            }
        }

        /// <summary>
        /// Answers a client's hub call (what garvoVoSignalRHubRunner.Server takes): a game's EndTurn,
        /// replied with the game's stream; the player's achievements; a game for this client (its
        /// copy with the clients' additional data, and its stream); a game archived, or its replay
        /// dropped from the account; and an archived game's replay data and stream.
        /// </summary>
        public object Answer(string hub, string method, object signal)
        {
            lock (gate)
            {
                var id = signal is GuidSignal guid ? guid.Id : Guid.Empty;
                switch (method)
                {
                    case "MyAchievementsForGame":
                        return new MyAchievementsReplySignal { AchievementInfo = Achievements };
                    case "EndTurn":
                        var turn = (EndTurnSignal)signal;
                        EndTurn(turn.GameId, turn.PlayerId, turn.Steps);
                        return new GameCommandReplySignal { Messages = GetStream(turn.GameId) };
                    case "GetGame":
                        var game = new TGame();
                        copy(games[id].Game, game);
                        game.NetworkGameInfos = new NetworkGameInfos { Version = game.NetworkGameInfos.Version, AdditionalGameData = GetAdditionalGameData(id) };
                        return new GameReplySignal<TGame> { Game = game, Messages = GetStream(id) };
                    case "ArchiveGame":
                        archive.Add(id);
                        return new GameCommandReplySignal();
                    case "RemoveReplayFromAccount":
                        archive.Remove(((RemoveReplayFromAccountSignal)signal).GameId);
                        return new GameCommandReplySignal();
                    case "GetReplay":
                        if (!archive.Contains(id)) throw new KeyNotFoundException("No archived game " + id);
                        var pairs = games[id].Description.SortedPlayerNamePairs;
                        var data = new GameReplayData
                        {
                            GameId = id, Version = games[id].Game.NetworkGameInfos.Version, PlayerOrder = pairs.Select(p => p.Id).ToList(),
                            PlayerDict = pairs.ToDictionary(p => p.Id, p => new ReplayPlayerInfo { Name = p.Name, ProfilePic = p.ImageUrl }),
                            AdditionalGameData = games[id].Description.AdditionalGameData
                        };
                        return new ReplayReplySignal { Data = data, Messages = GetStream(id) };
                    default:
                        throw new NotSupportedException(hub + "." + method);
                }
            }
        }

        /// <summary>The live game. Callers that change it do so at their own risk.</summary>
        public TGame GetGame(Guid gameId)
        {
            lock (gate) return games[gameId].Game;
        }

        /// <summary>The description the game was created from, its seed included: what a replay is built from.</summary>
        public CustomGameDescription GetDescription(Guid gameId)
        {
            lock (gate) return games[gameId].Description;
        }

        /// <summary>The additional data that goes out to the clients (the rules leave the seed out).</summary>
        public IAdditionalGameData GetAdditionalGameData(Guid gameId)
        {
            lock (gate) return controller.GetAdditionalGameData(games[gameId].Game);
        }

        /// <summary>A copy of the game's recorded stream, in its order.</summary>
        public List<garvoVoMessageBase> GetStream(Guid gameId)
        {
            lock (gate) return new List<garvoVoMessageBase>(games[gameId].Stream);
        }

        /// <summary>
        /// A player's end turn: each step (a signal of the game) goes through the end-turn type
        /// switch, then the turn ends; then the AI seats play until a human is awaited. A turn that
        /// is refused on the way is taken back whole: the game and its stream stay as before it.
        /// </summary>
        public void EndTurn(Guid gameId, Guid playerId, IEnumerable<object> steps)
        {
            lock (gate)
            {
                var held = games[gameId];
                var before = new TGame();
                copy(held.Game, before);
                int recorded = held.Stream.Count;
                try
                {
                    foreach (var step in steps)
                        controller.CreateServerEndTurnTypeSwitch(held.Game, playerId, held.Manager).Switch(step);
                    EndTurnOf(held, playerId);
                }
                catch
                {
                    copy(before, held.Game);
                    held.Stream.RemoveRange(recorded, held.Stream.Count - recorded);
                    throw;
                }
                RunAIs(held);
            }
        }

        public void Surrender(Guid gameId, Guid playerId)
        {
            lock (gate)
            {
                var held = games[gameId];
                held.Manager.Surrender(playerId);
                Record(held, new NotifySurrenderActionStreamMessage(playerId));
            }
        }

        /// <summary>The AI takes over a player's seat (through SetCasualAIPlayers) and plays it when awaited.</summary>
        public void AITakeOver(Guid gameId, Guid playerId)
        {
            lock (gate)
            {
                var held = games[gameId];
                controller.SetCasualAIPlayers(held.Game, new List<Guid> { playerId }, held.Manager);
                Record(held, new NotifyAiTakeOverMessage(playerId));
                RunAIs(held);
            }
        }

        private void EndTurnOf(Held held, Guid playerId)
        {
            controller.ServerEndTurn(held.Game, playerId, held.Manager);
            Record(held, new NotifyEndTurnMessage(playerId));
        }

        /// <summary>While an AI seat is awaited, it ends its turn or the server's AI makes its move.</summary>
        private void RunAIs(Held held)
        {
            while (!held.Game.MetaGameInfos.GameEnded)
            {
                var id = held.Manager.AwaitedAI(true);
                if (id != Guid.Empty)
                {
                    EndTurnOf(held, id);
                    continue;
                }
                if (held.Manager.AwaitedAI(false) == Guid.Empty) return;
                if (held.AI == null) held.AI = controller.CreateServerAI(held.Game);
                held.Manager.AIActing = true;
                try
                {
                    controller.RunServerAI(held.Game, held.Manager, held.AI);
                }
                finally
                {
                    held.Manager.AIActing = false;
                }
            }
        }

        private static void Record(Held held, garvoVoMessageBase message)
        {
            message.GameId = held.Game.Id;
            message.MessageID = Guid.NewGuid();
            held.Stream.Add(message);
        }
    }
}
