// Stand-in of the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): a plain
// sign-in and achievements service that never signs in: unlocking an achievement does nothing and
// reports failure to its callback, if any. SignInStatus only keeps the namespace that the client's
// using names.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum SignInStatus
    {
        Success,
        InternalError,
        Canceled
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public void UnlockAchievement(string achievementID, Action<bool> callback)
        {
            callback?.Invoke(false);
        }
    }
}
