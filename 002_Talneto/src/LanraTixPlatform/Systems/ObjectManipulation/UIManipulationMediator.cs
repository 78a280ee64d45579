/*
 * Registers a Canvas with the manipulation service in Awake through PrepareUI, passing whether it
 * is PC UI. It also lets callers switch its raycasters on or off.
 */
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    [RequireComponent(typeof(Canvas))]
    public class UIManipulationMediator : MonoBehaviour
    {
        [SerializeField] private bool m_isPCUI;
        
        private IManipulationService m_manipulationService;
        
        [Inject]
        private void Construct(IManipulationService manipulationService)
        {
            m_manipulationService = manipulationService;
        }
        private void Awake()
        {
            // Uses the service stored by Construct, so injection must run before Awake.
            m_manipulationService.PrepareUI(gameObject, m_isPCUI);
        }

        /// <summary>
        /// Sets both the custom tracked-device raycaster and the standard GraphicRaycaster to the
        /// same state. A component that is not present is skipped.
        /// </summary>
        public void ToggleGraphicRaycaster(bool toggle)
        {
            if (TryGetComponent(out TrackedDeviceGraphicRaycasterCustom trackedDeviceGraphicRaycaster))
            {
                trackedDeviceGraphicRaycaster.enabled = toggle;
            }
            if (TryGetComponent(out GraphicRaycaster graphicRaycaster))
            {
                graphicRaycaster.enabled = toggle;
            }
        }
    }
}
