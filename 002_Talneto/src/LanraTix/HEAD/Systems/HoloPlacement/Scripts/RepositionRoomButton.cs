/*
 * Connects a UI button to the placement service's reposition-room trigger and turns itself off on
 * any application type other than HoloLens. The click listener is added in OnEnable and removed in
 * OnDisable, so each enable adds exactly one listener.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    [RequireComponent(typeof(Button))]
    public class RepositionRoomButton : MonoBehaviour
    {
        private Button RepositionButton;

        private ISettingsService m_settingsService;
        private IPlacementService m_placementService;

        private void Awake()
        {
            m_placementService = ServiceContainer.Instance.GetService<IPlacementService>();
            m_settingsService = ServiceContainer.Instance.GetService<ISettingsService>();
            RepositionButton = GetComponent<Button>();

            // The application type is checked once, in Awake, and the whole object is deactivated
            // rather than the button disabled.
            if (m_settingsService.GetApplicationType() != ApplicationType.HOLOLENS)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            RepositionButton.onClick.AddListener(RepositionRoom);
        }

        private void OnDisable()
        {
            RepositionButton.onClick.RemoveListener(RepositionRoom);
        }

        private void RepositionRoom()
        {
            m_placementService.TriggerRepositionRoom();
        }
    }
}
