using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    /// <summary>
    /// Keyboard navigation: P or comma goes back one step, N or period goes forward, acting on
    /// every frame while the component is active, unless a text input field has focus.
    /// </summary>
    public class PresentationShortcutsController : MonoBehaviour
    {
        //======================================================================================
        // MEMBER VARIABLES
        //======================================================================================        

        private IPresentationSetupService m_presentationService;

        //======================================================================================
        // UNITY CALLBACKS
        //======================================================================================      

        private void Awake()
        {
            m_presentationService = ServiceContainer.Instance.GetService<IPresentationSetupService>();
        }

        private void Update()
        {
            // Both checks run each frame, so pressing a back and a forward key together issues
            // both requests in that order.
            if (IsTextInputFocused())
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Comma))
            {
                PreviousStep();
            }

            if (Input.GetKeyDown(KeyCode.N) || Input.GetKeyDown(KeyCode.Period))
            {
                NextStep();
            }
        }

        //======================================================================================
        // PRIVATE FUNCTIONS            
        //======================================================================================      

        private static bool IsTextInputFocused()
        {
            // Text input fields (InputField, TMP_InputField) keep the selection while typing.
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            return selected != null && (selected.GetComponent<InputField>() != null || selected.GetComponent<TMP_InputField>() != null);
        }

        private void PreviousStep()
        {
            m_presentationService.LoadRoomStateFromClick(m_presentationService.SelectedStepIndex - 1);
        }

        private void NextStep()
        {
            m_presentationService.LoadRoomStateFromClick(m_presentationService.SelectedStepIndex + 1);
        }
    }
}
