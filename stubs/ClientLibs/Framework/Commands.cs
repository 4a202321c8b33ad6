// Replacement of the maker's client framework (Assets.Scripts.Commands): the command contract
// that the client's message manager queues, and the bases of the commands that open a game:
// start a new one, reload one, rebuild one from its creation data and its recorded stream, and
// watch a replay. Each base runs its game's flow and calls the hooks its subclass fills in; hook
// names keep the framework's spelling. Small working replacement written from its callers; only
// the called members.
using System;
using System.Collections.Generic;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.Base.garvoVoMessaging;
using Promises;

namespace Assets.Scripts.Commands
{
    /// <summary>One step shown on screen; the queue runs the next one when its promise settles.</summary>
    public interface ICommand
    {
        Promise<Exception> Execute();

        string MessageAsString();
    }

    /// <summary>
    /// A command that opens a game: its flow runs in Open and settles the command when it calls
    /// done; a fault on the way rejects it.
    /// </summary>
    public abstract class GameOpeningCommand : ICommand
    {
        protected abstract void Open(Action done);

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                Open(() => def.Resolve());
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }

    /// <summary>Starts a registered game: makes it current, then setup, animation and start.</summary>
    public abstract class DisplayReadyToPlayCommandBase : GameOpeningCommand
    {
        protected Guid gameId;

        protected DisplayReadyToPlayCommandBase(Guid gameId)
        {
            this.gameId = gameId;
        }

        protected abstract void AdditionalSetup();

        protected abstract Promise StartGameAnimation();

        protected abstract Promise StartGame();

        protected override void Open(Action done)
        {
            IGameHolder.Current.SetCurrentGame(gameId);
            AdditionalSetup();
            StartGameAnimation().Done(() => StartGame().Done(() => done()));
        }
    }

    /// <summary>Registers a given game as the current one and shows it.</summary>
    public abstract class DisplayReloadGameCommandBase<TGame, TPlayer, TStats> : GameOpeningCommand where TGame : IBaseGameBase
    {
        protected TGame game;
        protected bool isLocal;

        protected DisplayReloadGameCommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            this.isLocal = isLocal;
        }

        protected abstract void AdditonalSetup();

        protected abstract Promise AdditionalStartGameAnimations();

        protected override void Open(Action done)
        {
            GameDataRegistry<TGame, TPlayer, TStats>.MakeCurrent(game, isLocal);
            AdditonalSetup();
            AdditionalStartGameAnimations().Done(() => done());
        }
    }

    /// <summary>
    /// Rebuilds a game from its creation data, replays its recorded stream on it, registers it as
    /// the current one and shows it where it stands.
    /// </summary>
    public abstract class DisplayReloadGameV2CommandBase<TGame, TPlayer, TStats> : GameOpeningCommand where TGame : IBaseGameBase
    {
        protected TGame game;
        protected bool isLocal;

        protected DisplayReloadGameV2CommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            this.isLocal = isLocal;
        }

        protected IReloadMessageManager ReloadMessageManager { get; set; }

        /// <summary>The recorded stream of the game, in its order.</summary>
        public List<garvoVoMessageBase> Messages { get; set; } = new List<garvoVoMessageBase>();

        protected abstract void HandleReloadMessageManagerMessage(garvoVoMessageBase action);

        protected abstract TGame CreateGameFromAddtionalData(TGame game);

        protected abstract void StartGame(TGame game);

        protected abstract void AdditonalSetup();

        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract void InitAI(int index);

        protected abstract void DisplayReloadedGame();

        protected abstract void DisplayEndGame();

        protected override void Open(Action done)
        {
            game = CreateGameFromAddtionalData(game);
            StartGame(game);
            foreach (var message in Messages)
            {
                HandleReloadMessageManagerMessage(message);
            }
            GameDataRegistry<TGame, TPlayer, TStats>.MakeCurrent(game, isLocal);
            foreach (var seat in IAIHolder.Current.Seats)
            {
                InitAI(seat);
            }
            AdditonalSetup();
            AdditionalStartGameAnimations().Done(() =>
            {
                if (game.MetaGameInfos.GameEnded) DisplayEndGame();
                else DisplayReloadedGame();
                done();
            });
        }
    }

    /// <summary>
    /// Builds a replay's game, registers it as the current one, shows it, then hands it and its
    /// recorded stream to the manager that plays them on screen.
    /// </summary>
    public abstract class DisplayReplayGameCommandBase<TGame, TPlayer, TStats> : GameOpeningCommand where TGame : IBaseGameBase
    {
        protected GameReplayData data;

        protected DisplayReplayGameCommandBase(GameReplayData data)
        {
            this.data = data;
        }

        /// <summary>The recorded stream of the game, in its order.</summary>
        public List<garvoVoMessageBase> Messages { get; set; } = new List<garvoVoMessageBase>();

        /// <summary>Starts the game it is given and plays the messages handed to it on screen.</summary>
        public IReloadMessageManager ReplayMessageManager { get; set; }

        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract GameData<TGame, TPlayer, TStats> CreateGameData();

        protected override void Open(Action done)
        {
            var gameData = CreateGameData();
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            holder.Games[gameData.Data.Id] = gameData;
            holder.SetCurrentGame(gameData.Data.Id);
            AdditionalStartGameAnimations().Done(() =>
            {
                ReplayMessageManager.SetGame(gameData.Data);
                foreach (var message in Messages)
                {
                    ReplayMessageManager.HandleMessage(message);
                }
                done();
            });
        }
    }

    /// <summary>Puts a reopened game into the game holder, keeping the seats it had there.</summary>
    internal static class GameDataRegistry<TGame, TPlayer, TStats> where TGame : IBaseGameBase
    {
        public static void MakeCurrent(TGame game, bool isLocal)
        {
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            if (!holder.Games.TryGetValue(game.Id, out var gameData))
            {
                gameData = new GameData<TGame, TPlayer, TStats> { AiPlayers = new List<Guid>(), LocalPlayers = new List<Guid>() };
                holder.Games[game.Id] = gameData;
            }
            gameData.Data = game;
            gameData.IsLocal = isLocal;
            holder.SetCurrentGame(game.Id);
        }
    }
}
