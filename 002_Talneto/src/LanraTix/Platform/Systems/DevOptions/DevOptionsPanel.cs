/*
 * Binds two text fields to the vertex-limit values in the injected RuntimeVariableSettings. On
 * enable each field shows the current value and begins writing edits back, and on disable the
 * listeners are removed.
 */
using Talneto.LanraTix.Platform.Unity.Settings;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.DevOptions
{
    public class DevOptionsPanel : MonoBehaviour
    {
        [SerializeField] private TMP_InputField m_maxVerticesPerFrameInput;
        [SerializeField] private TMP_InputField m_maxVerticesForInstantCalcInput;

        private RuntimeVariableSettings m_runtimeVariableSettings;

        [Inject]
        public void Construct(RuntimeVariableSettings runtimeVariableSettings)
        {
            m_runtimeVariableSettings = runtimeVariableSettings;
        }

        private void OnEnable()
        {
            m_maxVerticesPerFrameInput.onValueChanged.AddListener(OnMaxVerticePerFrameChanged);
            // The text is set without notifying listeners, so filling the field does not fire the
            // handler and write the same value back.
            m_maxVerticesPerFrameInput.SetTextWithoutNotify(m_runtimeVariableSettings.MaxVerticesPerFrameToSearch.ToString());
            
            m_maxVerticesForInstantCalcInput.onValueChanged.AddListener(OnMaxVerticeForInstantChanged);
            m_maxVerticesForInstantCalcInput.SetTextWithoutNotify(m_runtimeVariableSettings.MaxVerticesForInstantCalculation.ToString());
        }

        private void OnDisable()
        {
            m_maxVerticesPerFrameInput.onValueChanged.RemoveListener(OnMaxVerticePerFrameChanged);
            m_maxVerticesForInstantCalcInput.onValueChanged.RemoveListener(OnMaxVerticeForInstantChanged);
        }

        private void OnMaxVerticePerFrameChanged(string value)
        {
            // Text that is not a whole number, such as an empty field or "12a", is ignored and the
            // setting keeps its last value. Negative numbers are accepted.
            if (int.TryParse(value, out var result))
                m_runtimeVariableSettings.MaxVerticesPerFrameToSearch = result;
        }

        private void OnMaxVerticeForInstantChanged(string value)
        {
            if(int.TryParse(value, out var result))
                m_runtimeVariableSettings.MaxVerticesForInstantCalculation = result;
        }
    }
}
