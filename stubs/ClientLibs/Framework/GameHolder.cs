// Replacement of the maker's client framework: the registry of open games (GameHolderBase), one
// open game with its client-side seats (GameData), and the holder's face for code that knows no
// game types (IGameHolder). Small working replacement written from its callers; only the called
// members.
using System;
using System.Collections.Generic;

/// <summary>One open game and which of its seats this client plays, and which the AI plays.</summary>
public class GameData<TGame, TPlayer, TStats>
{
    public TGame Data { get; set; }
    public bool IsLocal { get; set; }
    public List<Guid> AiPlayers { get; set; }
    public List<Guid> LocalPlayers { get; set; }
}

/// <summary>The open games, keyed by game id, and the one on screen.</summary>
public class GameHolderBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStats>>, IGameHolder
{
    private Guid currentGameId;

    public Dictionary<Guid, GameData<TGame, TPlayer, TStats>> Games { get; } = new Dictionary<Guid, GameData<TGame, TPlayer, TStats>>();

    protected override void Awake()
    {
        base.Awake();
        IGameHolder.Current = this;
    }

    public GameData<TGame, TPlayer, TStats> GetCurrentGameData()
    {
        return Games[currentGameId];
    }

    public void SetCurrentGame(Guid gameId)
    {
        currentGameId = gameId;
    }
}

/// <summary>The game holder as code that knows no game types reaches it.</summary>
public interface IGameHolder
{
    static IGameHolder Current { get; set; }

    void SetCurrentGame(Guid gameId);
}
