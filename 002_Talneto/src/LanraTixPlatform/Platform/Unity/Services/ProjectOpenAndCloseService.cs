/*
 * Opens, closes and saves the selected project, and quits the application, tying Photon room joins
 * and leaves, confirmation popups and cloud saving into one flow. OpenProject closes any selected
 * project before DoOpenProject marks the new one as selected, joins or creates its room and clears
 * the selection again if that fails. CloseProject can run a chain of save, saving-failed and close
 * popups before DoCloseProject tears down the room and services. The shared state is
 * SelectedProject together with the IsOpeningProject and IsClosingProject flags, which make
 * repeated calls return early. A successful save sends a command through the generic command
 * service, whose registered handler raises ProjectSavedByThisOrOtherUser.
 */
using System;
using System.Threading.Tasks;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services
{
    public class ProjectOpenAndCloseService : IProjectOpenAndCloseService
    {

        private IProjectService m_projectService;
        private IPresentationSetupService m_presentationSetupService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;
        private IPhotonConnectionService m_photonConnectionService;
        private IUserProjectPermissionsService m_userProjectPermissionsService;
        private ISerializationService m_serializationService;
        private ISerializationCloudService m_serializationCloudService;
        /// <summary>
        /// The same ID registers the handler in the constructor and is sent in SerializeContent, so
        /// both must stay identical.
        /// </summary>
        private readonly string m_projectSavedCommandID = "ProjectSavedByThisOrOtherPlayer";
        private IGenericPopupService m_genericPopUpService;
        private ILanraTixCloudService m_lanraTixCloudService;
        private IApplicationConfiguration m_applicationConfiguration;
        private IProjectLoadingService m_projectLoadingService;
        private IProgressMonitorService m_progressMonitorService;
        private SaveAndCloseSettings m_saveAndCloseSettings;
        private ColorSettings m_colorSettings;
        private IDeviceSettingsService m_deviceSettingsService;
        private IGenericCommandDataService m_genericCommandDataService;
        private IUserSessionService m_sessionService;
        
        public bool IsOpeningProject { get; private set; }
        public bool IsClosingProject { get; private set; }
        
        public event Action OnStartProjectOpening;
        public event Action OnProjectOpened;
        public event Action OnProjectOpenFailed;
        public event Action OnStartProjectClosing;
        public event Action OnProjectClosed;
        public event Action ProjectSavedByThisOrOtherUser;

        /// <summary>
        /// True only for a CloudDemo project when the signed-in cloud account is an admin.
        /// </summary>
        bool m_isCloudDemoAndAdmin => m_projectService.SelectedProject.ProjectType == ProjectType.CloudDemo && m_lanraTixCloudService.Account.IsAdmin();

        bool m_canSavePresentation =>
            m_presentationSetupService.IsPresentationRoom &&
            m_presentationSetupService.IsPresentationPublished &&
            m_userProjectPermissionsService.HasPresentationCreationPermission();
        
        /// <summary>
        /// Room states being initialized and the project being loaded are both required; after
        /// that, any one of three grants is enough. Example: loaded and initialized, CanSave false,
        /// not a demo admin, but a published presentation room with creation permission gives true.
        /// </summary>
        bool m_isSaveable
        {
            get
            {
                if (!m_presentationSetupService.IsRoomStatesInitialized)
                    return false;

                if (!m_projectService.Loaded)
                    return false;

                if (m_userProjectPermissionsService.CanSave())
                    return true;

                if (m_isCloudDemoAndAdmin)
                    return true;

                if (m_canSavePresentation)
                    return true;

                return false;
            }
        }
        public bool CanSaveProject
        {
            get => m_isSaveable;
        }
        
        public ProjectOpenAndCloseService(
            IProjectService projectService,
            IPresentationSetupService presentationSetupService,
            IProjectLoadAndCloseEventsService projectLoadAndCloseService,
            IPhotonConnectionService photonConnectionService,
            IUserProjectPermissionsService userProjectPermissionsService,
            ISerializationService serializationService,
            ISerializationCloudService serializationCloudService,
            IGenericPopupService genericPopupService,
            ILanraTixCloudService lanraTixCloudservice,
            IApplicationConfiguration applicationConfiguration,
            IProjectLoadingService projectLoadingService,
            IProgressMonitorService progressMonitorService,
            IDeviceSettingsService deviceSettingsService,
            IGenericCommandDataService genericCommandDataService,
            IUserSessionService sessionService,
            SaveAndCloseSettings saveAndCloseSettings,
            ColorSettings colorSettings)
        {
            m_projectService = projectService;
            m_presentationSetupService = presentationSetupService;
            m_projectLoadAndCloseService = projectLoadAndCloseService;
            m_photonConnectionService = photonConnectionService;
            m_userProjectPermissionsService = userProjectPermissionsService;
            m_serializationService = serializationService;
            m_serializationCloudService = serializationCloudService;

            m_genericPopUpService = genericPopupService;
            m_lanraTixCloudService = lanraTixCloudservice;
            m_applicationConfiguration = applicationConfiguration;
            m_projectLoadingService = projectLoadingService;
            m_progressMonitorService = progressMonitorService;
            m_saveAndCloseSettings = saveAndCloseSettings;
            m_colorSettings = colorSettings;
            m_deviceSettingsService = deviceSettingsService;
            m_genericCommandDataService = genericCommandDataService;
            m_sessionService = sessionService;

            // The handler is registered at construction, so the saved event can fire from the
            // first save onward.
            m_genericCommandDataService.RegisterHandler<bool>(m_projectSavedCommandID, OnProjectSavedCommandEntry);
        }
        
        /// <summary>
        /// With a project already selected, the new one opens only from the close callback. That
        /// close uses the default popups, so cancelling the close popup means the new project is
        /// never opened. While a close is in progress, the call is dropped.
        /// </summary>
        public void OpenProject(ProjectModel project, Action onProjectOpened = null)
        {
            if (m_projectService.SelectedProject == null)
            {
                DoOpenProject(project, onProjectOpened);
                return;
            }

            if (!IsClosingProject)
                CloseProject(() => { DoOpenProject(project, onProjectOpened); });
        }

        /// <summary>
        /// SelectedProject is set before the await, so a second call arriving during the open
        /// returns at the null check above. The callback runs before the public event.
        /// </summary>
        private async void DoOpenProject(ProjectModel project, Action onProjectOpened)
        {
            // Return if there is already a project opened.
            if (m_projectService.SelectedProject != null)
                return;

            IsOpeningProject = true;
            m_projectService.SelectedProject = project;
            OnStartProjectOpening?.Invoke();

            bool projectOpened = await OpenProjectAsync( project);
            IsOpeningProject = false;
            
            if (!projectOpened)
            {
                // Clearing the selection lets a later OpenProject take the direct path again.
                m_projectService.SelectedProject = null;
                OnProjectOpenFailed?.Invoke();
            }
            else
            {
                onProjectOpened?.Invoke();
                OnProjectOpened?.Invoke();
            }
        }
        
        private async Task<bool> OpenProjectAsync(ProjectModel project)
        {
            // Opening is refused while a room from a previous project is still joined.
            if (PhotonNetwork.InRoom)
            {
                DebugTools.LogError($"Already in room [{PhotonNetwork.CurrentRoom}]");
                return false;
            }

            // Offline mode is disconnected before OfflineMode may be switched off below for
            // collaborating users.
            if (PhotonNetwork.OfflineMode)
            {
                PhotonNetwork.Disconnect();
            }
            
            bool canCollaborate = CanCollaborate(project);

            if (canCollaborate)
            {
                // only set offline mode to false if this user can use collaboration
                // if we set photon to offline mode we need an internal connection to photon server
                PhotonNetwork.OfflineMode = false;
            }

            await m_projectLoadingService.PrepareForLoading();

            string workSpaceId = m_projectService.GetWorkSpace();
            m_progressMonitorService.ProgressType = ProgressType.SETUPPHOTONROOM;
            
            // This passes both the user-dependent result and the project's own CanCollaborate
            // flag, negated.
            bool success = await m_projectService.JoinOrCreateRoomAsync(canCollaborate, workSpaceId, !project.CanCollaborate);
            
            if (!success)
            {
                DebugTools.LogError("Failed to join or create room.");
                return false;
            }
            
            // Being outside a room here is only not logged; success alone decides the result.
            if (PhotonNetwork.InRoom)
            {
                DebugTools.Log("Successfully joined room");
            }

            return true;
        }

        /// <summary>
        /// Example: a demo project with DemoUsersCanCollaborate false returns false whether or not
        /// the user is registered. A registered user on a non-demo project returns true.
        /// </summary>
        private bool CanCollaborate(ProjectModel project)
        {
            // booleans are local user dependent
            if (project.IsDemo && !m_applicationConfiguration.DemoUsersCanCollaborate)
            {
                return false;
            }

            if (!m_lanraTixCloudService.IsRegisteredUser() && !m_applicationConfiguration.UnregisteredUsersCanCollaborate)
            {
                return false;
            }

            return true;
        }
        
        
        /// <summary>
        /// The stored session is cleared even when no project is selected; in that case the
        /// callback runs at once. With popups, a saveable project asks to save first. Success leads
        /// to the close popup marked as saved. Failure leads to the saving-failed popup, whose
        /// retry reruns CloseProject with default arguments. Declining a save shows the close popup
        /// as requested but unsaved.
        /// </summary>
        public void CloseProject(Action onProjectClosed = null, bool showPopups = true, bool clearStoredSession = true)
        {
            if (clearStoredSession)
            {
                m_sessionService.ClearSession();
            }

            if (m_projectService.SelectedProject == null)
            {
                onProjectClosed?.Invoke();
                return;
            }

            if (showPopups)
            {
                // A project that cannot be saved goes straight to the close popup with neither
                // flag set.
                if (m_isSaveable)
                {
                    ShowSavePopup(
                        () => { ShowCloseProjectPopup(true, true, onProjectClosed); },
                        () =>
                        {
                            ShowSavingFailedPopup(
                                () => { CloseProject(onProjectClosed); }, 
                                () => { ShowCloseProjectPopup(true, false, onProjectClosed); });
                        },
                        () => { ShowCloseProjectPopup(true, false, onProjectClosed); });
                }
                else
                    ShowCloseProjectPopup(false, false, onProjectClosed);
            }
            else
            {
                // The early return skips the device-settings serialization below.
                DoCloseProject(onProjectClosed);
                return;
            }
            
            // This runs as soon as the popup is shown, not after the user answers it.
            m_deviceSettingsService.SerializeSettings();
        }
        
        /// <summary>
        /// With the popup, success and "don't save" only hide it, while a failed save offers the
        /// quit flow. Without the popup, the save result is discarded.
        /// </summary>
        public async void SaveProject(bool showSavePopUp = false)
        {
            if (showSavePopUp)
            {
                ShowSavePopup(
                    null,
                    () =>
                    {
                        ShowSavingFailedPopup(
                            () => { QuitApplication(); },
                            () => { ShowApplicationQuitPopup(true, false); });
                    },
                    null);
            }
            else
            {
                await StoreProjectState();
            }
        }

        public void QuitApplication()
        {
            // Device settings are written before any branch, including the immediate quit.
            m_deviceSettingsService.SerializeSettings();

            if (m_projectService.SelectedProject == null)
            {
                Application.Quit();
                return;
            }

            // Same popup chain as CloseProject, but a declined save shows the quit popup with both
            // flags false.
            if (m_isSaveable)
            {
                ShowSavePopup(
                    () => { ShowApplicationQuitPopup(true, true); },
                    () =>
                    {
                        ShowSavingFailedPopup(
                            () => { QuitApplication(); }, 
                            () => { ShowApplicationQuitPopup(true, false); });
                    },
                    () => { ShowApplicationQuitPopup(false, false); });
            }
            else
            {
                ShowApplicationQuitPopup(false, false);
            }
        }

        /// <summary>
        /// The accept button first awaits the save into isSavingSuccess. The follow-up runs only
        /// after the popup hides, so the flag is already set when the success or failure branch is
        /// chosen.
        /// </summary>
        private void ShowSavePopup(Action onSaveSucces, Action onSaveFailed, Action onDontSave)
        {
            bool isSavingSuccess = false;

            var builder = CreatePopUp(
                m_saveAndCloseSettings.SaveTitle,
                m_saveAndCloseSettings.SaveDescription,
                m_colorSettings.LanraTixBlue,
                async () => { isSavingSuccess = await StoreProjectState(); },
                () => { if (isSavingSuccess) onSaveSucces?.Invoke(); else onSaveFailed?.Invoke(); },
                onDontSave);
            
            m_genericPopUpService.ShowPopup(builder);
        }

        private void ShowSavingFailedPopup(Action onTrySaveAgain, Action onDontSave)
        {
            var builder = CreatePopUp(
                m_saveAndCloseSettings.SavingFailedTitle,
                m_saveAndCloseSettings.SavingFailedDescription,
                m_colorSettings.LanraTixRed,
                null, onTrySaveAgain, onDontSave);
            
            m_genericPopUpService.ShowPopup(builder);
        }

        private void ShowCloseProjectPopup(bool isSaveRequested, bool isProgressSaved, Action onProjectClosed)
        {
            // The accept button is blue when progress was saved or no save was requested, and red
            // only when a save was requested but failed. Example: (true,false) is red,
            // (false,false) is blue.
            Color acceptButtonColor = isProgressSaved ? m_colorSettings.LanraTixBlue : isSaveRequested ? m_colorSettings.LanraTixRed : m_colorSettings.LanraTixBlue;
            
            var builder = CreatePopUp(
                m_saveAndCloseSettings.CloseProjectTitle,
                m_saveAndCloseSettings.GetCloseDescription(isSaveRequested, isProgressSaved),
                acceptButtonColor,
                null, () => { DoCloseProject(onProjectClosed); }, null);
            
            m_genericPopUpService.ShowPopup(builder);
        }

        private void ShowApplicationQuitPopup(bool isSaveRequested, bool isProgressSaved)
        {
            Color acceptButtonColor = isProgressSaved ? m_colorSettings.LanraTixBlue : isSaveRequested ? m_colorSettings.LanraTixRed : m_colorSettings.LanraTixBlue;
            
            var builder = CreatePopUp(
                m_saveAndCloseSettings.CloseApplicationTitle,
                m_saveAndCloseSettings.GetCloseDescription(isSaveRequested, isProgressSaved),
                acceptButtonColor,
                null, Application.Quit, null);
            
            m_genericPopUpService.ShowPopup(builder);
        }

        /// <summary>
        /// The accept handler awaits the optional async step before hiding, then runs the
        /// after-hide action from HidePopup's completion callback. The final argument is true only
        /// when that async step exists. Cancel always hides first and then runs its callback.
        /// </summary>
        private GenericPopupBuilder CreatePopUp(string title, string description, Color acceptButtonColor, 
            Func<Task> onClickAcceptBeforeHidePopUp, Action onClickAcceptAfterHidePopUp, Action onClickCancelButton)
        {
            var builder = GenericPopupBuilder.CreateInstance<GenericPopupBuilder>();
            builder.SetTitle(title);
            builder.SetContent(description);
            builder.AddButton(m_saveAndCloseSettings.AcceptButtonText, async () =>
            {
                if (onClickAcceptBeforeHidePopUp != null)
                    await onClickAcceptBeforeHidePopUp();
                m_genericPopUpService.HidePopup(() => { onClickAcceptAfterHidePopUp?.Invoke(); });
            }, acceptButtonColor, true, onClickAcceptBeforeHidePopUp != null);
            builder.AddButton(m_saveAndCloseSettings.CancelButtonText, () =>
            {
                m_genericPopUpService.HidePopup(() => { onClickCancelButton?.Invoke(); });
            }, m_colorSettings.LanraTixGrey, true, false);
            return builder;
        }
        
        /// <summary>
        /// IsClosingProject makes overlapping closes return early. SelectedProject is cleared only
        /// after teardown finishes, and the callback runs before the public event.
        /// </summary>
        private async void DoCloseProject(Action onProjectClosed)
        {
            if (IsClosingProject)
                return;
            
            IsClosingProject = true;
            OnStartProjectClosing?.Invoke();

            await CloseProjectAsync();

            m_projectService.SelectedProject = null;
            IsClosingProject = false;
            
            onProjectClosed?.Invoke();
            OnProjectClosed?.Invoke();
        }

        /// <summary>
        /// Before-close handlers, async first and then sync, run while the room and services still
        /// exist, since ResetServices comes later. Reconnecting to the master follows leaving the
        /// room, and memory cleanup comes last.
        /// </summary>
        private async Task CloseProjectAsync()
        {
            DebugTools.Log("Closing project async called...");
            
            await m_projectLoadAndCloseService.InvokeOnBeforeCloseAsync();
            m_projectLoadAndCloseService.InvokeOnBeforeClose();
            DebugTools.Log("Invoke before closing called...");

            m_projectLoadAndCloseService.InvokeProjectClose();
            DebugTools.Log("Invoke project close called...");
            
            await m_photonConnectionService.LeaveRoomAsync();
            DebugTools.Log("Leaving room...");
            
            ServiceContainer.Instance.ResetServices();
            DebugTools.Log("Reset services called...");

            await m_photonConnectionService.EnsureConnectedToMaster();
            DebugTools.Log("Ensure connected to master...");

            ApplicationServices.CleanUpMemory();
            DebugTools.Log("Closing project async done!");
        }
        
        /// <summary>
        /// The presentation is saved first; if it throws, content serialization is skipped.
        /// Failures come back as false instead of an exception, and that false drives the
        /// saving-failed popups.
        /// </summary>
        private async Task<bool> StoreProjectState()
        {
            try
            {
                await m_presentationSetupService.SaveToCloud();
                return await SerializeContent();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Saving failed due to error: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Content is written locally to FolderBasePath and then to the cloud. The saved command is
        /// sent only when the cloud write reports success.
        /// </summary>
        private async Task<bool> SerializeContent()
        {
            try
            {
                m_serializationService.Write(m_serializationService.FolderBasePath);
                bool success = await m_serializationCloudService.WriteAsync();
                if (success)
                {
                    m_genericCommandDataService.SendData(m_projectSavedCommandID, true);
                }
                return success;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Saving failed due to error: {e.Message}");
                return false;
            }
        }
        

        /// <summary>
        /// The bool payload is ignored; receiving the command at all raises the event.
        /// </summary>
        private void OnProjectSavedCommandEntry(bool obj)
        {
            ProjectSavedByThisOrOtherUser?.Invoke();
        }
    }
}
