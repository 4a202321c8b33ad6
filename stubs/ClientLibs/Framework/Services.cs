// Replacement of the maker's client framework: the account and server-side services a client
// reads (server time, the logged-in account, profile pictures) and the menu's base. No server is
// here: the time is this machine's, the account is whoever the client sets, and a profile picture
// is a blank texture cached per address. Small working replacement written from its callers; only
// the called members.
using System;
using System.Collections.Generic;
using Promises;
using UnityEngine;

/// <summary>The server's clock as the client knows it.</summary>
public class ServerTimeHolder
{
    public static readonly ServerTimeHolder Instance = new ServerTimeHolder();

    public DateTime Time
    {
        get { return DateTime.UtcNow; }
    }
}

/// <summary>The account this client is logged in with.</summary>
public class AccountInformationHolder
{
    public static readonly AccountInformationHolder Instance = new AccountInformationHolder();

    public Guid Id { get; set; }
}

/// <summary>The player's identity in the maker's services.</summary>
public class garvoVoIdentityManager : zfMonoBehaviourSingleton<garvoVoIdentityManager>
{
    public Guid garvoVoId;
}

/// <summary>Profile pictures by address, loaded once.</summary>
public class ProfilePicsRepo : zfMonoBehaviourSingleton<ProfilePicsRepo>
{
    private readonly Dictionary<string, Texture> pictures = new Dictionary<string, Texture>();

    public Promise<Tuple<string, Texture>> GetProfilePic(string url)
    {
        var def = new Deferred<Tuple<string, Texture>>();
        var key = url ?? string.Empty;
        if (!pictures.TryGetValue(key, out var picture)) pictures[key] = picture = new Texture();
        def.Resolve(Tuple.Create(url, picture));
        return def.Promise();
    }
}

/// <summary>The base of a game's main menu.</summary>
public class MenuManagerBase : zfMonoBehaviourSingleton<MenuManagerBase>
{
}
