using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Display;
using Assets.Scripts.IXSHubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.Messages.Messages;
using garvoVo.Logic.IXS.Messages.Signals;
using garvoVo.Logic.IXS.Model;
using Newtonsoft.Json;
using _GarvoVoLibs;

/// <summary>
/// The client's message manager: each call of the rules, the UI or an AI becomes its command,
/// queued and run one at a time on the frame step; the next one starts when the last one's
/// promise settles. Calls may come on any thread (the AI thinks on pool threads).
/// </summary>
public class MessageManager : zfMonoBehaviourSingleton<MessageManager>, IIXSMessageManager, IReloadMessageManager
{
    /// <summary>
    /// The game's server hub.
    /// </summary>
    public static garvoVoGameIXSHub GameHub = new garvoVoGameIXSHub();

    /// <summary>
    /// Messages of the game's server that wait to be shown.
    /// </summary>
    public Queue<garvoVoMessageBase> QueuedServerMessages = new Queue<garvoVoMessageBase>();

    /// <summary>
    /// In a game that is not local: the steps of the turn of a seat played here, and the ids of the
    /// server's messages received.
    /// </summary>
    private List<object> turn = new List<object>();
    private readonly HashSet<Guid> received = new HashSet<Guid>();

    private readonly Queue<ICommand> commands = new Queue<ICommand>();
    private readonly Queue<WaitCallback> aiWork = new Queue<WaitCallback>();
    private int aiDecisions;
    private bool running;

    /// <summary>
    /// True while an AI decision waits or runs; the command queue waits for it.
    /// </summary>
    public bool AIThinking
    {
        get { lock (commands) return aiWork.Count > 0; }
    }

    /// <summary>
    /// True while a command runs or waits to run: what the screen shows may still change.
    /// </summary>
    public bool Busy
    {
        get { lock (commands) return running || commands.Count > 0; }
    }

    /// <summary>
    /// Runs queued commands until one is still busy or one hands a decision to an AI, which ends
    /// the frame's run however fast the AI is; a command that fails at once is reported as this
    /// frame's exception.
    /// </summary>
    private void Update()
    {
        int decisions = aiDecisions;
        while (aiDecisions == decisions)
        {
            ICommand command;
            lock (commands)
            {
                if (!running && aiWork.Count == 0 && commands.Count == 0 && QueuedServerMessages.Count > 0)
                {
                    // The screen has shown everything before it: the stream's next message plays.
                    Play(QueuedServerMessages.Dequeue());
                }
                if (running || aiWork.Count > 0 || commands.Count == 0)
                {
                    return;
                }
                command = commands.Dequeue();
                running = true;
            }
            Exception failure = null;
            command.Execute().Done(e => Finish()).Fail(e =>
            {
                Db.LogException(e.Message, e);
                failure = e;
                Finish();
            });
            if (failure != null)
            {
                throw new Exception(command.GetType().Name + " failed", failure);
            }
        }
    }

    private void Finish()
    {
        lock (commands)
        {
            running = false;
        }
    }

    /// <summary>
    /// Drops the commands of a game left for the menu, the one still waiting included, so that the
    /// next game's commands run.
    /// </summary>
    public void Clear()
    {
        lock (commands)
        {
            commands.Clear();
            running = false;
        }
    }

    /// <summary>
    /// Queues a command; it runs on the frame step after the ones before it.
    /// </summary>
    public void Enqueue(ICommand command)
    {
        lock (commands)
        {
            commands.Enqueue(command);
        }
    }

    /// <summary>
    /// Runs an AI's decision on a pool thread. Decisions run one at a time in the order given, and
    /// no command runs meanwhile, so the AI reads a game that nothing changes under it.
    /// </summary>
    public void RunAI(WaitCallback work)
    {
        lock (commands)
        {
            aiDecisions++;
            aiWork.Enqueue(work);
            if (aiWork.Count == 1)
            {
                ThreadPool.QueueUserWorkItem(NextAI);
            }
        }
    }

    private void NextAI(object state)
    {
        WaitCallback work;
        lock (commands)
        {
            work = aiWork.Peek();
        }
        // An AI changes the game only by its requests: what it draws from the game's generator is
        // put back, so that the game's seed and stream rebuild it (a reopened save deals the same).
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        var generator = new CoreClrRandom(game.RandGenerator);
        work(null);
        game.RandGenerator = generator;
        lock (commands)
        {
            aiWork.Dequeue();
            if (aiWork.Count > 0)
            {
                ThreadPool.QueueUserWorkItem(NextAI);
            }
        }
    }

    public void DisplayVictory(List<Guid> scoreorder)
    {
        Enqueue(new DisplayVictoryCommand(scoreorder));
    }

    public void DisplaySetTilePrices(Guid playerId, List<int> prices)
    {
        Enqueue(new DisplaySetTilePricesCommand(playerId, prices));
    }

    public void DisplayPlayerTurnEnded(Guid playerId)
    {
        Enqueue(new DisplayPlayerTurnEndedCommand(playerId));
    }

    public void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
    {
        Enqueue(new DisplayTilePurchasedCommand(buyingplayerId, fromplayerId, pieceId, cost));
    }

    public void DisplayTileSaved(Guid playerId, int tileId)
    {
        Enqueue(new DisplayTileSavedCommand(playerId, tileId));
    }

    public void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects)
    {
        Enqueue(new DisplayAddedLandscapeObjectsCommand(playerId, newObjects));
    }

    public void DisplayCastleRoadScore(Guid playerId, int tileId, int score)
    {
        Enqueue(new DisplayCastleRoadScoreCommand(playerId, tileId, score));
    }

    public void DisplayTileSquareScore(Guid playerId, int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score)
    {
        Enqueue(new DisplayTileSquareScoreCommand(playerId, topleftindex, toprightindex, bottomleftindex, bottomrightindex, score));
    }

    public void DisplayRegionScore(Guid playerId, int regionId, int score)
    {
        Enqueue(new DisplayRegionScoreCommand(playerId, regionId, score));
    }

    public void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled)
    {
        Enqueue(new DisplayScrollScoringCommand(playerId, regionId, fieldId, doubled));
    }

    public void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score)
    {
        Enqueue(new DisplayBroochFarmLighthouseSetScoreCommand(playerId, score));
    }

    public void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score)
    {
        Enqueue(new DisplayBrochsOnMountainsScoreCommand(playerId, regionId, score));
    }

    public void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score)
    {
        Enqueue(new DisplayCattleOnCastleRoadScoreCommand(playerId, tileId, score));
    }

    public void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score)
    {
        Enqueue(new DisplayScoreForVerticalLineCommand(playerId, tileIds, score));
    }

    public void InteractionPlayerTurn(Guid playerId)
    {
        Enqueue(new InteractionPlayerTurnCommand(playerId));
    }

    public void InteractionPurchasingPhase(Guid playerId, bool reload)
    {
        Enqueue(new InteractionPurchasingPhaseCommand(playerId, reload));
    }

    public void InteractionEndTurn(Guid playerId)
    {
        Enqueue(new InteractionEndTurnCommand(playerId));
    }

    public void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload)
    {
        Enqueue(new InteractionConstructionPhaseCommand(playerId, tilesToPlace, reload));
    }

    public void RequestEndTurn(Guid playerId)
    {
        if (SendTurn(playerId))
        {
            return;
        }
        Record(playerId, new NotifyEndTurnMessage(playerId));
        Enqueue(new DisplayRequestEndTurnCommand(playerId));
    }

    public void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
    {
        Record(playerId, new RequestPlaceTileMessage(playerId, tileId, xPos, yPos, orientation));
        Step(playerId, id => new RequestCompletePlacementSignal(id, playerId, tileId, xPos, yPos, orientation));
        Enqueue(new DisplayRequestPlaceTileCommand(playerId, tileId, xPos, yPos, orientation));
    }

    public void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex)
    {
        Record(playerId, new RequestPurchaseMessage(playerId, fromPlayer, tileIndex));
        Step(playerId, id => new RequestPurchaseSignal(id, playerId, fromPlayer, tileIndex));
        Enqueue(new DisplayRequestPurchaseCommand(playerId, fromPlayer, tileIndex));
    }

    public void RequestSetPrice(Guid playerId, List<int> prices)
    {
        Record(playerId, new RequestSetPriceMessage(playerId, new List<int>(prices)));
        Step(playerId, id => new RequestSetPriceSignal(id, playerId, new List<int>(prices)));
        Enqueue(new DisplayRequestSetPriceCommand(playerId, prices));
    }

    public void InteractionSetPricePhase(Guid playerId)
    {
        Enqueue(new InteractionSetPricePhaseCommand(playerId));
    }

    public void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase)
    {
        Enqueue(new DisplayFocusPlayerCommand(playerId, round, phase));
    }

    public void DisplayIncome(Guid playerId, int totalincome, int newgold)
    {
        Enqueue(new DisplayIncomeCommand(playerId, totalincome, newgold));
    }

    public void DisplayDraftedTiles(Guid playerId, List<int> tiles)
    {
        Enqueue(new DisplayDraftedTilesCommand(playerId, tiles));
    }

    public void DisplayDiscardedTile(Guid playerId, int discardTileId)
    {
        Enqueue(new DisplayDiscardedTileCommand(playerId, discardTileId));
    }

    public void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
    {
        Enqueue(new DisplayPlacedTileCommand(playerId, tileId, xPos, yPos, orientation));
    }

    public void DisplayEvaluatingScoringCard(int scoringcardIndex)
    {
        Enqueue(new DisplayEvaluatingScoringCardCommand(scoringcardIndex));
    }

    public void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, score));
    }

    public void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, score));
    }

    public void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, scoreforfarm));
    }

    public void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, score));
    }

    public void DisplayLargestSeaScore(Guid playerId, int regionId, int score)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, score));
    }

    public void DisplayGoldToScoreEndgame(Guid playerId, int score)
    {
        Enqueue(new DisplayEarnScoreCommand(playerId, score));
    }

    /// <summary>
    /// The save of a local game: its network infos (rules version and creation data) on the first
    /// line, then its stream, one message a line, each as JSON with its type.
    /// </summary>
    public static string SavePath(Guid gameId)
    {
        return UnityEngine.Application.persistentDataPath + "/games/" + gameId + ".gam";
    }

    public static readonly JsonSerializerSettings SaveFormat = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

    private readonly Dictionary<Guid, List<garvoVoMessageBase>> saved = new Dictionary<Guid, List<garvoVoMessageBase>>();

    /// <summary>
    /// Keeps a request of a local game for its save, which takes a seat's requests with the end of
    /// its turn: a game reopens where its seats' turns ended.
    /// </summary>
    private void Record(Guid playerId, garvoVoMessageBase message)
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        if (game.MetaGameInfos.GameType == GameType.SinglePlayerHotseat)
        {
            message.GameId = game.Id;
            lock (saved)
            {
                if (!saved.TryGetValue(playerId, out var requests))
                {
                    saved[playerId] = requests = new List<garvoVoMessageBase>();
                }
                requests.Add(message);
                if (message is NotifyEndTurnMessage)
                {
                    File.AppendAllLines(SavePath(game.Id), requests.Select(m => JsonConvert.SerializeObject(m, typeof(garvoVoMessageBase), SaveFormat)));
                    requests.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Starts a replay's game on screen.
    /// </summary>
    public void SetGame(IBaseGameBase game)
    {
        GameControllerBridge.StartGame((Game)game, this);
    }

    /// <summary>
    /// Queues a message of a game's stream; it plays when the screen has shown all before it.
    /// </summary>
    public void HandleMessage(object concreteStreamMessage)
    {
        QueuedServerMessages.Enqueue((garvoVoMessageBase)concreteStreamMessage);
    }

    /// <summary>
    /// A stream message goes on as the request or notice it records.
    /// </summary>
    private void Play(garvoVoMessageBase message)
    {
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        var seat = message is RequestSetPriceMessage p ? p.PlayerId : message is RequestPurchaseMessage b ? b.PlayerId
            : message is RequestPlaceTileMessage t ? t.PlayerId : message is NotifyEndTurnMessage e ? e.PlayerId : Guid.Empty;
        if (PlayedHere(seat))
        {
            // From a game's server: the requests of a seat played here were shown when it made
            // them; its end turn shows as the server applied it.
            if (message is NotifyEndTurnMessage)
            {
                Enqueue(new DisplayRequestEndTurnCommand(seat));
            }
            return;
        }
        new TypeSwitch()
            .Case<RequestSetPriceMessage>(m => RequestSetPrice(m.PlayerId, m.Prices))
            .Case<RequestPurchaseMessage>(m => RequestPurchase(m.PlayerId, m.FromPlayer, m.TileIndex))
            .Case<RequestPlaceTileMessage>(m => RequestPlaceTile(m.PlayerId, m.TileId, m.XPos, m.YPos, m.Orientation))
            .Case<NotifyEndTurnMessage>(m => RequestEndTurn(m.PlayerId))
            .Case<NotifyAiTakeOverMessage>(m => GameControllerBridge.AiTakeOver(game, m.PlayerId, this))
            .Case<NotifyAISeatMessage>(m => game.Players[m.PlayerId].IsAI = true)
            .Case<NotifySurrenderActionStreamMessage>(m => GameControllerBridge.Surrender(game, m.SurrenderId, this))
            .Switch(message);
    }

    /// <summary>
    /// Whether the seat is played here in a game that is not local.
    /// </summary>
    private bool PlayedHere(Guid playerId)
    {
        var gameData = GameHolder.Instance.GetCurrentGameData();
        return !gameData.IsLocal && gameData.LocalPlayers.Contains(playerId);
    }

    /// <summary>
    /// In a game that is not local, a request of a seat played here is also a step of its turn,
    /// which goes to the game's server with the turn's end.
    /// </summary>
    private void Step(Guid playerId, Func<Guid, object> step)
    {
        if (PlayedHere(playerId))
        {
            lock (commands)
            {
                turn.Add(step(GameHolder.Instance.GetCurrentGameData().Data.Id));
            }
        }
    }

    /// <summary>
    /// In a game that is not local, a seat played here ends its turn by sending the turn's steps to
    /// the game's server through the hub; the messages of the server's stream in the reply that
    /// were not received before wait to be shown. False for any other end turn.
    /// </summary>
    private bool SendTurn(Guid playerId)
    {
        if (!PlayedHere(playerId))
        {
            return false;
        }
        var signal = new EndTurnSignal { GameId = GameHolder.Instance.GetCurrentGameData().Data.Id, PlayerId = playerId };
        lock (commands)
        {
            signal.Steps = turn;
            turn = new List<object>();
        }
        GameHub.EndTurn(signal).Done(reply =>
        {
            lock (commands)
            {
                foreach (var message in reply.Messages)
                {
                    if (received.Add(message.MessageID))
                    {
                        QueuedServerMessages.Enqueue(message);
                    }
                }
            }
        }).Fail(e => Db.LogException(e.Message, e));
        return true;
    }

    /// <summary>
    /// In a game that is not local: marks the messages of its stream that the copy opened here
    /// already holds, so that a reply that brings them again does not show them.
    /// </summary>
    public void Received(IEnumerable<garvoVoMessageBase> messages)
    {
        lock (commands)
        {
            received.UnionWith(messages.Select(m => m.MessageID));
        }
    }

    // The calls below have no command: the screen has nothing that shows them.

    public void DisplayAITakeOver(Guid userId)
    {
    }

    public void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount)
    {
    }

    public void DisplayTileConnectedByRoadToCastle(Guid playerId, int tileId, int coordinateX, int coordinateY)
    {
    }

    public void DisplayCompletedRegion(Guid playerId, int regionid)
    {
    }

    public void DisplayAIThinking(string message)
    {
    }

    public void DisplayDiscardUnplacableTile(Guid playerId, int tileId)
    {
    }

    public void RequestUndo()
    {
    }
}
