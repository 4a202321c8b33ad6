/*
 * Keeps a cached copy of the player's achievement record from the server and applies unlocks in
 * two steps. UnlockAchievement checks the user, loads the record if needed and queues the name
 * unless it is already unlocked. UnlockQueuedAchievements later empties the queue, updating the
 * display, optionally posting a localized notification, marking each name unlocked in the cache
 * and reporting mapped names to Play Games. Every lookup goes through the record's "ixs" category,
 * which both loading paths create when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Assets._GarvoVoLibs.Net;
using Assets.Scripts.UIScripts;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.Mechanics.Achievements;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.IXS.Model;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Promises;
using UnityEngine;
using Newtonsoft.Json;

public class AchievementsManager : zfMonoBehaviourSingleton<AchievementsManager>, IClientAchievmentManagerBase, IIXSAchievementsManager
{
    /// <summary>
    /// Null until the first fetch from the server; once set it is kept and updated locally, not
    /// fetched again.
    /// </summary>
    private AchievementInfo achievements;

    /// <summary>
    /// Maps in-game achievement names to Google Play ids; a name missing from this map is not sent
    /// to the service.
    /// </summary>
    private Dictionary<string,string> AchievementIDToGooglePlayID = new Dictionary<string, string>
    {
        {"Noob","ACHIEVEMENT_ID_NOOB"},
        {"DavidGoliath","ACHIEVEMENT_ID_DAVIDGOLIATH"},
        {"ClanLegend","ACHIEVEMENT_ID_CLANLEGEND"},
        {"Chieftain","ACHIEVEMENT_ID_CHIEFTAIN"},
        {"Landlord","ACHIEVEMENT_ID_LANDLORD"}
    };

    /// <summary>
    /// Names waiting to be applied; filled by UnlockAchievement and emptied only by
    /// UnlockQueuedAchievements.
    /// </summary>
    private readonly Queue<string> achievementsToUnlock = new Queue<string>();

    /// <summary>
    /// Resolves false when checkgame is set and the current game is local or the user is not one of
    /// its local players. Otherwise it loads the record if needed and resolves true, so a true
    /// result means achievements is non-null.
    /// </summary>
    private Promise<bool> CheckIfUserIsLocalAndActive(Guid userid, bool checkgame)
    {
        var p = new Deferred<bool>();
        if (checkgame)
        {
            var game = GameHolder.Instance.GetCurrentGameData();

            if (game.IsLocal)
            {
                p.Resolve(false);
                return p.Promise();
            }

            // TryGetValue leaves player null for an unknown id, which the next check treats as not
            // allowed.
            game.Data.Players.TryGetValue(userid, out var player);

            if (player == null || !game.LocalPlayers.Contains(player.Id))
            {
                p.Resolve(false);
                return p.Promise();
            }
        }
        if (achievements == null)
        {
            var sig = new EmptySignal();

            Net.Achievements.MyAchievementsForGame(sig)
                .Done(signal =>
                {
                    achievements = signal.AchievementInfo;

                    if (!achievements.TriggeredAchievements.ContainsKey("ixs"))
                    {
                        achievements.TriggeredAchievements["ixs"] = new Dictionary<string, AchievementTuple>();
                    }

                    p.Resolve(true);
                });
        }
        else
        {
            p.Resolve(true);
        }

        return p.Promise();
    }


    public void UnlockAchievement(Guid userid, string name, bool checkgame)
    {
        CheckIfUserIsLocalAndActive(userid, checkgame).Done(canunlock =>
        {
            // Groups as !canunlock || (present && Unlocked). A false canunlock short-circuits
            // before achievements is read, which matters because it may still be null then.
            if (!canunlock || achievements.TriggeredAchievements["ixs"].ContainsKey(name) && achievements.TriggeredAchievements["ixs"][name].Unlocked)
            {
                return;
            }

            achievementsToUnlock.Enqueue(name);
        });
    }

    /// <summary>
    /// Queues "GoldenRake" and drains the queue at once. That name has no Google Play mapping, so
    /// only the display, notification and cache are updated.
    /// </summary>
    public void SteamAchievementTest()
    {
        achievementsToUnlock.Enqueue("GoldenRake");
        UnlockQueuedAchievements(true, true);
    }

    /// <summary>
    /// Marks a name unlocked in the cached record, adding an entry when it is new. The record and
    /// its "ixs" category must already exist.
    /// </summary>
    private void UnlockAchievement(string name)
    {
        if (!achievements.TriggeredAchievements["ixs"].ContainsKey(name))
        {
            achievements.TriggeredAchievements["ixs"][name] = new AchievementTuple();
        }

        achievements.TriggeredAchievements["ixs"][name].Unlocked = true;
    }

    void SetupAchievements()
    {
        if (!achievements.TriggeredAchievements.ContainsKey("ixs"))
        {
            achievements.TriggeredAchievements["ixs"] = new Dictionary<string, AchievementTuple>();
        }
    }

    public void UnlockNoob(Guid userid)
    {
    }

    public void UnlockDavidGoliath(Guid userid)
    {
    }

    public void UnlockClanLegend(Guid userid)
    {
    }

    public void UnlockChieftain(Guid userid)
    {
    }

    public void UnlockLandlord(Guid userid)
    {
    }

    public void UnlockQueuedAchievements(bool shownotification, bool sendtoservice)
    {
        if (achievementsToUnlock.Count == 0)
        {
            return;
        }

        Action handlequeue =
        () =>
        {
            Debug.Log(string.Join(" ", achievementsToUnlock.ToArray()));

            while (achievementsToUnlock.Count > 0)
            {
                // Each name starts from the caller's flag, and its notification is dropped when
                // AchievementSet returns true for it.
                var notify = shownotification;

                var achievement = achievementsToUnlock.Dequeue();

                if (AchievementsDisplayManager.Instance.AchievementSet(achievement))
                {
                    notify = false;
                }

                AchievementsDisplayManager.Instance.SetAchievementIcon(true, achievement);

                // Inserts spaces before inner capitals to build the localization key, e.g.
                // "DavidGoliath" becomes "David Goliath".
                var formatted = Regex.Replace(achievement, @"(\B[A-Z]+?(?=[A-Z][^A-Z])|\B[A-Z]+?(?=[^A-Z]))", " $1");
                if (notify)
                    NotificationsManager.Instance.NewNotification(string.Format(I2.Loc.ScriptLocalization.Get("NotificationAchievement"), I2.Loc.ScriptLocalization.Get(formatted)));

                UnlockAchievement(achievement);

                if (sendtoservice && AchievementIDToGooglePlayID.ContainsKey(achievement))
                {
                    // The log line is written for every mapped name, but the Play Games call is
                    // skipped when the application identifier contains "amazon".
                    _GarvoVoLibs.Db.Log("Sending " + AchievementIDToGooglePlayID[achievement] + " to google achievements", null);
                    if (!Application.identifier.ToLowerInvariant().Contains("amazon"))
                        PlayGamesPlatform.Instance.UnlockAchievement(AchievementIDToGooglePlayID[achievement], null);
                }
            }
        };

        // Loads the record before draining so the cache exists to write to; names stay queued
        // until the fetch completes.
        if (achievements == null)
        {
            var sig = new EmptySignal();

            Net.Achievements.MyAchievementsForGame(sig)
                .Done(signal =>
                {
                    achievements = signal.AchievementInfo;

                    SetupAchievements();
                    handlequeue();
                });
        }
        else
        {
            handlequeue();
        }
    }
}
