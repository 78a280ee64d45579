/*
 * Persists a minimal session (server base URL, user id and active project id) as JSON under one
 * PlayerPrefs key so it can be read back later. StoreSession writes it only while connected with a
 * non-demo active project, and otherwise deletes it. A successful login or a final failed pincode
 * attempt, reported through the cloud service's LoginAttempted event, also deletes it.
 */
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using Assets.Talneto.LanraTix.Platform.Unity.Services.Models;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Services
{
    internal class UserSessionService : IUserSessionService
    {
        private readonly ILanraTixCloudService m_cloud;
        private IProjectService m_projectService;
        
        private const string BzUserSession = "BzUserSession";
        
        public UserSessionService(ILanraTixCloudService cloud, IProjectService projectService)
        {
            m_cloud = cloud;
            m_cloud.LoginAttempted += LoginAttempted;
            m_projectService = projectService;
        }

        public bool HasSession()
        {
            return PlayerPrefs.HasKey(BzUserSession);
        }

        public bool GetSession(out UserSessionDetails details)
        {
            details = null;
            // PlayerPrefs.GetString yields an empty string for a missing key. Absent, blank,
            // unparsable or null-deserializing data therefore all return false with details null.
            var jsonResult = PlayerPrefs.GetString(BzUserSession);
            if (string.IsNullOrWhiteSpace(jsonResult)) return false;
            try
            {
                details = JsonConvert.DeserializeObject<UserSessionDetails>(jsonResult);
                return details != null;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                details = null;
                return false;
            }
        }

        public void StoreSession()
        {
            // A selected demo project counts as no session, even when the cloud side has an active
            // project.
            var isDemoProject = m_projectService.SelectedProject != null && m_projectService.SelectedProject.IsDemo;
            if (!m_cloud.Connected || m_cloud.Projects.ActiveProject == null || isDemoProject)
            {
                ClearSession();
                return;
            }
            
            var session = new UserSessionDetails()
            {
                Server = m_cloud.Api.BaseUrl,
                User = m_cloud.Account?.Current?.Id,
                Project = m_cloud.Projects.ActiveProject?.Id
            };

            var jsonSession = JsonConvert.SerializeObject(session);
            PlayerPrefs.SetString(BzUserSession, jsonSession);
            // Save flushes to storage now instead of waiting for a normal application quit.
            PlayerPrefs.Save();
        }
        
        public void ClearSession()
        {
            PlayerPrefs.DeleteKey(BzUserSession);
            PlayerPrefs.Save();
        }
        
        private void LoginAttempted(SignInResult result)
        {
            if (result == SignInResult.Success || result == SignInResult.InvalidPincodeLastTry)
                ClearSession();
        }
    }
}
