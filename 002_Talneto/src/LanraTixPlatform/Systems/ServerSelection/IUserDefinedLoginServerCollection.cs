using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ServerSelection
{
    /// <summary>
    /// Use this service to store, fetch and remove your own server. 
    /// </summary>
    public interface IUserDefinedLoginServerCollection
    {
        #region Server methods

        /// <summary>
        /// Stores the login server in storage.
        /// </summary>
        /// <param name="loginServer">The server configuration you want to store.</param>
        public void StoreServer(UserDefinedServer loginServer);

        /// <summary>
        /// Gets the previously stored servers from storage, if there are any stored yet.
        /// </summary>
        /// <param name="servers">List of login servers from storage.</param>
        /// <returns>Returns true if storage is not empty.</returns>
        public bool GetUserServers(out List<UserDefinedServer> servers);


        /// <summary>
        /// Gets the login server from an alias.
        /// </summary>
        /// <param name="alias">The alias of the login server.</param>
        /// <returns>A login server configuration matching the alias. Null if none exists.</returns>
        public UserDefinedServer GetServer(string alias);

        /// <summary>
        /// Removes a login server from storage based on its alias.
        /// </summary>
        /// <param name="alias">The alias of the login server you want to remove.</param>
        public void RemoveServer(string alias);

        #endregion

    }
}
