/*
 * Tracks which user ids have the time-step animation panel open and shares that set with other
 * clients as one encoded string. A local AddUser or RemoveUser encodes the set, applies it locally
 * and sends it under a named command. Once a project is loaded, it also writes the string into the
 * service DTO. Initialize registers the receiving handler, which ignores a string it already holds
 * and otherwise decodes it and raises OnUsersChanged on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Zenject;

namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    /// <summary>
    /// Panel service for the TimeStepAnimationPanel
    /// </summary>
    public class TimeStepAnimationToolPanelService : ITimeStepAnimationToolPanelUsersService, IInitializable, IPhotonSerializationHandler
    {
        /// <summary>
        /// Sender and handler use this same command name, so it must match on every client.
        /// </summary>
        private const string cmdUpdateUsersString = "UpdateTimePanelUsers";
        public HashSet<string> ActiveUsers { get; protected set; } = new HashSet<string>();
        public event Action<HashSet<string>> OnUsersChanged;
        
        protected StringToPropertyResolver m_activeUsersResolver = new StringToPropertyResolver();
        protected IProjectService m_projectService;
        protected ISerializationManager m_serializationManager;
        protected IGenericCommandDataService m_genericDataService;
        protected IUnityThreadHelperService m_unityThreadHelperService;
        protected IPhotonConnectionService m_photonConnection;

        /// <summary>
        /// Last encoded user string, used to skip repeated updates and written into the DTO.
        /// </summary>
        protected string m_activeUserString;

        public TimeStepAnimationToolPanelService(IProjectService projectService, ISerializationManager serializationManager, IGenericCommandDataService genericDataService, IUnityThreadHelperService unityThreadHelperService, IPhotonConnectionService photonConnection)
        {
            m_projectService = projectService;
            m_serializationManager = serializationManager;
            m_genericDataService = genericDataService;
            m_unityThreadHelperService = unityThreadHelperService;
            m_photonConnection = photonConnection;
        }

        public void Initialize()
        {
            m_genericDataService.RegisterHandler<string>(cmdUpdateUsersString, UpdateUsersCmdHandler);
        }

        private void OnSessionLoaded() { }

        public void OnPanelClose() { }

        public void OnPanelOpen() { }

        public void AddUser(string id)
        {
            // HashSet.Add ignores a duplicate id, and RemoveUser with an absent id changes
            // nothing, yet both still re-encode and re-send.
            ActiveUsers.Add(id);
            OnLocalUserChange();
        }

        public void RemoveUser(string id)
        {
            ActiveUsers.Remove(id);
            OnLocalUserChange();
        }

        /// <summary>
        /// Ordering ids descending before encoding makes equal sets give the same string whatever
        /// the insertion order, which the equality check in UpdateUsersCmdHandler compares against.
        /// </summary>
        private void OnLocalUserChange()
        {
            // update panel toggles
            m_activeUserString = m_activeUsersResolver.PropertyAsString<string>(ActiveUsers.OrderByDescending(x => x), (x) => x );
            // ActiveUsers is replaced with the set decoded from this string.
            SetActiveUsers(m_activeUserString);

            // update other clients
            SendUserUpdateCommand();
        }

        private void SendUserUpdateCommand()
        {
            m_genericDataService.SendData(cmdUpdateUsersString, new object[] { m_activeUserString });

            // Saving happens after the send and is skipped while no project is loaded.
            Serialize();
        }

        private void UpdateUsersCmdHandler(string usersString)
        {
            // don't update if this has already been updated from local change
            if (m_activeUserString == usersString)
            {
                // An identical string, such as one this client has already applied, causes no
                // event.
                return;
            }

            m_activeUserString = usersString;
            SetActiveUsers(m_activeUserString);
        }


        public void SetActiveUsers(string usersString)
        {
            ActiveUsers = m_activeUsersResolver.GetPropertyValue(usersString);

            // ActiveUsers is set on the calling thread at once; only the event is deferred to the
            // main thread.
            m_unityThreadHelperService.EnsureMainThread(() =>
            {
                OnUsersChanged?.Invoke(ActiveUsers);
            });
        }


        private void Serialize()
        {
            if (!m_projectService.Loaded)
                return;

            m_serializationManager.WriteServiceDto(this, m_serializationManager.FullPathBase);
        }

        public Type GetDtoType() => typeof(TimeStepAnimationToolDto);

        public IDto Convert(IDto dto)
        {
            // The cast throws InvalidCastException if another IDto type is passed.
            var Dto = (TimeStepAnimationToolDto)dto;
            Dto.ActiveUsers = m_activeUserString;
            return Dto;
        }
        
        public void ConvertBack(object dto)
        {
            TimeStepAnimationToolDto Dto = (TimeStepAnimationToolDto)dto;
            m_activeUserString = Dto.ActiveUsers;

            // Restores the string and the set without raising OnUsersChanged; OnSessionLoaded does
            // nothing.
            ActiveUsers = m_activeUsersResolver.GetPropertyValue(m_activeUserString);

            OnSessionLoaded();
        }

        public string ProvideID()
        {
            // Fixed identifier string for this service.
            return "TimeStepAnimationTool";
        }

        public void Reset()
        {
        }


        /// <summary>
        /// Serializable DTO holding the encoded user string.
        /// </summary>
        [Serializable]
        public class TimeStepAnimationToolDto : IDto
        {
            public string ActiveUsers;
        }
    }
}
