/*
 * Binds two toggles to the geology load configuration taken from IGeologyResourcesService. Start
 * sets each toggle from its current flag and then adds listeners that write toggle changes back to
 * the configuration. OnDestroy strips the listeners from both toggles.
 */
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.UI
{
    public class UISettingsCanvas : MonoBehaviour
    {
        public Toggle StreamSeismic;
        public Toggle AsyncLoading;

        GeologyLoadConfiguration m_geologySettings;

        void Start()
        {
            m_geologySettings = ServiceContainer.Instance.GetService<IGeologyResourcesService>().LoadConfiguration;
            // State is applied before listeners are attached, so setting isOn here triggers no
            // write back into the configuration.
            GetActiveState();
            AttachListeners();
        }

        void GetActiveState()
        {
            StreamSeismic.isOn = m_geologySettings.StreamSeismic;
            AsyncLoading.isOn = m_geologySettings.ReadCommandsAsync;
        }

        private void AttachListeners()
        {
            StreamSeismic.onValueChanged.AddListener((x) => { m_geologySettings.StreamSeismic = x; });
            AsyncLoading.onValueChanged.AddListener((x) => { m_geologySettings.ReadCommandsAsync = x; });
        }

        private void RemoveListeners()
        {
            StreamSeismic.onValueChanged.RemoveAllListeners();
            AsyncLoading.onValueChanged.RemoveAllListeners();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
    }

}
