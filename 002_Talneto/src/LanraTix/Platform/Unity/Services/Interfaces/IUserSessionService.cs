using Assets.Talneto.LanraTix.Platform.Unity.Services.Models;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Keeps enough session data to rejoin a lobby or room after a disconnect.
    /// </summary>
    public interface IUserSessionService
    {
        
        /// <summary>
        /// Check whether we have a user-session, return true if we have one.
        /// </summary>
        public bool HasSession();
        
        /// <summary>
        /// Remove all session related data.
        /// </summary>
        public void ClearSession();
        

        /// <summary>
        /// Return true and get user session from the storage. This session details can be used to rejoin a lobby or room when getting disconnected.
        /// </summary>
        /// <param name="details">Information needed to rejoin.</param>
        /// <returns>Return true if we have session data and details is retrieved, false otherwise.</returns>
        public bool GetSession(out UserSessionDetails details);

        /// <summary>
        /// Override or store the session if none exist (e.g. can happen during project open).
        /// </summary>
        public void StoreSession();
    }
}
