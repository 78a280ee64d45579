/*
 * Binds a story-creator menu button to the presentation state. On Awake it registers for project
 * load and close callbacks, listens for presentation role changes and button clicks, and sets the
 * initial state. The button is shown only when the user has presentation-creation permission,
 * which is checked on Awake and on each project load, and the button is hidden on project close.
 * The toggle shows whether any role other than NONE is selected, and a click switches the role
 * between NONE and CREATOR.
 */
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Platform.Unity.MainMenu;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts
{
    /// <summary>
    /// Toggle script on Story Creator Menu Item attached to the main story creator menu
    /// </summary>
    public class StoryCreatorToggle : MonoBehaviour, IProjectLoadHandler, IProjectCloseHandler
    {
        [SerializeField] protected MainMenuButton m_mainMenuButton;
        [SerializeField] protected ToggleButtonHelper m_toggleButtonHelper;

        private IPresentationSetupService m_presentationService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;
        private IUserProjectPermissionsService m_userProjectPermissions;

        /// <summary>
        /// Both indices are get-only and never assigned, so they stay at 0.
        /// </summary>
        public int ProjectCloseCallbackIndex { get; }
        public int ProjectLoadCallbackIndex { get; }

        [Inject]
        private void Construct(IPresentationSetupService presentationSetupService, IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService, IUserProjectPermissionsService userProjectPermissionsService)
        {
            m_presentationService = presentationSetupService;
            m_projectLoadAndCloseService = projectLoadAndCloseEventsService;
            m_userProjectPermissions = userProjectPermissionsService;
        }

        private void Awake()
        {
           // One Register call passes this object as both the load handler and the close handler,
           // and UnRegister in OnDestroy undoes it.
           m_projectLoadAndCloseService.Register(this);
            m_presentationService.PresentationRoleChanged += SetPresentationModeToggle;
            SetButtonState();
            m_toggleButtonHelper.OnClick += ToggleStoryMode;
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseService.UnRegister(this);
            m_presentationService.PresentationRoleChanged -= SetPresentationModeToggle;
            m_toggleButtonHelper.OnClick -= ToggleStoryMode;
        }
        
        public void OnProjectLoad() 
        {
            SetButtonState();
        }

        public void OnProjectClose() 
        {
            m_mainMenuButton.ToggleButton(false);
        }

        private void SetButtonState()
        {
            // Set button toggle based on permissions
            m_mainMenuButton.ToggleButton(m_userProjectPermissions.HasPresentationCreationPermission());

            // The toggle is on for any selected role other than NONE, not just CREATOR.
            m_toggleButtonHelper.SetToggle(m_presentationService.SelectedPresentationRole != PresentationRole.NONE);
        }

        /// <summary>
        /// Sets presentation mode toggle
        /// </summary>
        private void SetPresentationModeToggle(PresentationRole role) =>
            m_toggleButtonHelper.SetToggle(m_presentationService.SelectedPresentationRole != PresentationRole.NONE);

        /// <summary>
        /// Handles toggle state
        /// </summary>
        private void ToggleStoryMode()
        {
            // The decision uses the toggle state before the click: on clears the role to NONE, off
            // selects CREATOR. The toggle itself is not changed here; it is updated by
            // SetPresentationModeToggle when PresentationRoleChanged is raised.
            if (m_toggleButtonHelper.IsToggledOn)
            {
                m_presentationService.SelectedPresentationRole = PresentationRole.NONE;
            }
            else
            {
                m_presentationService.SelectedPresentationRole = PresentationRole.CREATOR;
            }
        }
    }
}
