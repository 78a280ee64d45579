using System;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Opens, closes and saves projects, with events for each step.
    /// </summary>
    public interface IProjectOpenAndCloseService
    {
        /// <summary>
        /// Check these flags to avoid starting an open or a close while one is already in progress.
        /// </summary>
        public bool IsOpeningProject { get; } 
        /// <summary>
        /// True while a close is in progress.
        /// </summary>
        public bool IsClosingProject { get; }
        
        /// <summary>
        /// Close the project, and show the project selection / login panel (or close entirely depending on the LoginManager settings)
        /// </summary>
        /// <param name="onProjectClosed">Action to be triggered when the project is closed.</param>
        /// <param name="showPopups">Whether or not to show popups on about closing action.</param>
        /// <param name="clearStoredSession">Whether the project should be reopened after closing (for example after a connection loss).</param>
        public void CloseProject(Action onProjectClosed = null, bool showPopups = true, bool clearStoredSession = true);
        
        /// <summary>
        /// Open a project with an supplied projectModel.
        /// </summary>
        /// <param name="project">ProjectModel of the project to open.</param>
        /// <param name="onProjectOpened">Action to be triggered when the project is opened.</param>
        public void OpenProject(ProjectModel project, Action onProjectOpened = null);
        
        /// <summary>
        /// Exit the application, logging out of cloud.
        /// </summary>
        public void QuitApplication();

        /// <summary>
        /// Save the current project.
        /// </summary>
        public void SaveProject(bool showSavePopUp = false);
       

        /// <summary>
        /// The open events come in order: start, then opened or open failed.
        /// </summary>
        public event Action OnStartProjectOpening;
        public event Action OnProjectOpened;
        public event Action OnProjectOpenFailed;
        /// <summary>
        /// The close events come in order: start closing, then closed.
        /// </summary>
        public event Action OnStartProjectClosing;
        public event Action OnProjectClosed;
        /// <summary>
        /// Raised for saves made by any user, not only the local one.
        /// </summary>
        public event Action ProjectSavedByThisOrOtherUser;
        /// <summary>
        /// Whether saving is possible for the local user.
        /// </summary>
        public bool CanSaveProject { get; }
    }
}
