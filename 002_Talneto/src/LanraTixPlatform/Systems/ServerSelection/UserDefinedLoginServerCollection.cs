/*
 * Persists user-added login servers as JSON in PlayerPrefs and caches the last list read or
 * written in m_lastServers. GetUserServers reloads the list and refreshes the cache. RemoveServer
 * and StoreServer edit that freshly loaded list and write it back through UpdateSavedServers,
 * while GetServer looks up aliases only in the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ServerSelection
{
    public class UserDefinedLoginServerCollection : IUserDefinedLoginServerCollection
    {
        private static string UserLoginServers = "UserLoginServers";

        /// <summary>
        /// JsonUtility serializes objects rather than bare lists, so the list is wrapped in this
        /// class.
        /// </summary>
        [System.Serializable]
        private class DefinedServerArrayWrapper
        {
            public List<UserDefinedServer> Servers = new List<UserDefinedServer>();
        }

        private List<UserDefinedServer> m_lastServers = new List<UserDefinedServer>();

        public bool GetUserServers(out List<UserDefinedServer> servers)
        {
            // Returns false, with servers null or empty, when nothing is stored, when parsing
            // throws or when the list is empty; the cache is replaced only on success.
            servers = null;

            try
            {
                var userLoginServers = PlayerPrefs.GetString(UserLoginServers);
                
                if (string.IsNullOrEmpty(userLoginServers))
                {
                    return false;
                }

                servers = JsonUtility.FromJson<DefinedServerArrayWrapper>(userLoginServers)?.Servers;
            }
            catch (System.Exception e)
            {
                servers = null;
                DebugTools.LogError($"failed to json convert user added servers: {e}");
            }
            
            if (servers == null || servers.Count == 0)
            {
                return false;
            }

            m_lastServers = servers;

            return true;
        }

        /// <summary>
        /// Alias comparison ignores case, e.g. "Test" matches "test"; returns null when no cached
        /// server matches.
        /// </summary>
        public UserDefinedServer GetServer(string alias) => m_lastServers.FirstOrDefault(x => x.Alias.ToLowerInvariant() == alias.ToLowerInvariant());

        public void RemoveServer(string alias)
        {
            if (!GetUserServers(out var serversSaved))
            {
                return;
            }
            var fromList = serversSaved.FirstOrDefault(x => x.Alias.ToLowerInvariant() == alias.ToLowerInvariant());
            if (fromList != null)
            {
                serversSaved.Remove(fromList);
            }

            // After the alias is removed, entries with an empty or null Url are dropped before
            // saving.
            serversSaved = serversSaved.Where(s => !string.IsNullOrEmpty(s.Url)).ToList();

            UpdateSavedServers(serversSaved);
        }

        public void StoreServer(UserDefinedServer loginServer)
        {
            if (!GetUserServers(out var serversSaved))
            {
                serversSaved = new List<UserDefinedServer>();
            }

            // A server whose Url or alias already exists, compared without regard to case, is
            // silently not stored.
            if (serversSaved.Any(s => s.Url.ToLowerInvariant() == loginServer.Url.ToLowerInvariant()))
            {
                return;
            }
            if (serversSaved.Any(s => s.Alias.ToLowerInvariant() == loginServer.Alias.ToLowerInvariant()))
            {
                return;
            }

            serversSaved.Add(loginServer);
          
            UpdateSavedServers(serversSaved);

        }

        private void UpdateSavedServers(List<UserDefinedServer> servers)
        {
            m_lastServers = servers;

            var convertedJson = JsonUtility.ToJson(new DefinedServerArrayWrapper() { Servers = servers });

            PlayerPrefs.SetString(UserLoginServers, convertedJson);
        }

    }
}
