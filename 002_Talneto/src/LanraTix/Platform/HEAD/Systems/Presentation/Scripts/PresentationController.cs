/*
 * Sets up the presentation scene. It hands the scene's AudioSource to the audio service and resets
 * the role to NONE. After that it shows or hides the creator panel, spectator panel, collection
 * and role toggles whenever the role changes. When ResetCompletedSteps is ticked, completion is
 * cleared through the service each time room states are initialized.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using UnityEngine;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    public class PresentationController : MonoBehaviour
    {
        [Header("Settings")]
        public bool ResetCompletedSteps;

        [Header("UI References")]
        public GameObject PresentationCollection;
        public GameObject PresentationCreatorPanel;
        public GameObject SpectatorPanel;
        public GameObject PresenterRoleToggle;
        public GameObject SpectatorRoleToggle;

        private IPresentationSetupService m_presentationService;
        private IPresentationAudioService m_presentationAudioService;
        [SerializeField] private AudioSource audioSource;

        private void Awake()
        {
            m_presentationService = ServiceContainer.Instance.GetService<IPresentationSetupService>();
            m_presentationAudioService = ServiceContainer.Instance.GetService<IPresentationAudioService>();
            m_presentationAudioService.SetAudioSource(audioSource);

            // Assigned before subscribing, so this controller's OnRoleChanged does not run for the
            // reset and the panels keep their scene setup until the next role change.
            m_presentationService.SelectedPresentationRole = PresentationRole.NONE;
            m_presentationService.RoomStatesInitialized += OnRoomStatesInitialized;
            m_presentationService.PresentationRoleChanged += OnRoleChanged;
        }

        private void OnDestroy()
        {
            m_presentationService.RoomStatesInitialized -= OnRoomStatesInitialized;
            m_presentationService.PresentationRoleChanged -= OnRoleChanged;
        }

        private void OnRoomStatesInitialized()
        {
            if (ResetCompletedSteps)
            {
                m_presentationService.ResetCompletedSteps();
            }
        }

        private void OnRoleChanged(PresentationRole role)
        {
            PresentationCreatorPanel.SetActive(role == PresentationRole.CREATOR);
            // The spectator panel follows the service's IsSpectator flag rather than a direct role
            // comparison.
            SpectatorPanel.SetActive(m_presentationService.IsSpectator);

            // Any role other than NONE shows the collection.
            PresentationCollection.SetActive(role != PresentationRole.NONE);

            PresenterRoleToggle.SetActive(role == PresentationRole.CREATOR);
            // The spectator toggle appears only when the service reports a simulated spectator.
            SpectatorRoleToggle.SetActive(m_presentationService.IsSimulatedSpectator);
        }
    }
}
