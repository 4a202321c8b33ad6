using System;

namespace garvoVo.Logic.IXS.Model
{
    /// <summary>
    /// IXS Unlockerevent for AchievementsService
    /// </summary>
    public interface IIXSAchievementsManager 
    {
        /// <summary>
        /// Unlocks if player has passed the first mission of single player
        /// </summary>
        /// <param name="userid">ID of the user</param>
        void UnlockNoob(Guid userid);
        /// <summary>
        /// Unlocks the named achievement for the given user.
        /// </summary>
        void UnlockDavidGoliath(Guid userid);
        void UnlockClanLegend(Guid userid);
        void UnlockChieftain(Guid userid);
        void UnlockLandlord(Guid userid);
    }
}
