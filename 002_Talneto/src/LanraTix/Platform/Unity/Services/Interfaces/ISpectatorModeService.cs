using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Interface for the spectator mode service.
    /// </summary>
    public interface ISpectatorModeService : IService
    {
        /// <summary>
        /// Raised when the set of users in spectator mode changes, as opposed to the default for
        /// newly joining users.
        /// </summary>
        public event Action OnUsersOnSpectatorModeChanged;
        /// <summary>
        /// Raised when the default that puts newly joining users into spectator mode is switched.
        /// </summary>
        public event Action OnNewUsersOnSpectatorModeChanged;
        /// <summary>
        /// Reflects the last value passed to SetNewUsersToSpectatorMode.
        /// </summary>
        public bool HasSetNewUserToSpectatorMode { get; }
        public void SetNewUsersToSpectatorMode(bool setNewUserToSpectatorMode);

        /// <summary>
        /// A location index is meant to be held by at most one spectator, so check it before
        /// assigning one.
        /// </summary>
        public bool IsLocationIndexTaken(int index);
        /// <summary>
        /// setMode true puts the actor into spectator mode at the given location index, false takes
        /// it out.
        /// </summary>
        public void SetPlayer(bool setMode, int actorNumber, int location);
        /// <summary>
        /// Check if the specified player is in spectator mode.
        /// </summary>
        /// <param name="userID">The user ID of the player, if empty checks the local user</param>
        /// <returns>True if the player is in spectator mode, false otherwise.</returns>
        public bool IsInSpectatorMode(int userID = int.MinValue);

        /// <summary>
        /// Try to get the location index for the specified player if in spectator mode.
        /// </summary>
        /// <param name="index">The location index of the player, if not in spectator mode this is set to 0.</param>
        /// <param name="userID">The user ID of the player, if empty checks the local user</param>
        /// <returns>True if the player is in spectator mode, false otherwise.</returns>
        public bool TryGetLocationIndex(out int index, int userID = int.MinValue);

        /// <summary>
        /// Prevent setting/unsetting of spectator mode for a specified player.
        /// </summary>
        /// <param name="lockPlayer">If true, the player will be locked from spectator mode change, else the player will be unlocked.</param>
        /// <param name="actorNumber">The actorNumber of the player.</param>
        public void LockPlayer(bool lockPlayer, int actorNumber);

        /// <summary>
        /// Whether the local user has the permission to set/unset spectator mode.
        /// </summary>
        /// <returns>True if the local user has the permission to set/unset spectator mode, false otherwise.</returns>
        public bool CanSetSpectatorMode();
    }
}
