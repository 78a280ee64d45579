/*
 * Shows this GameObject only when the injected ApplicationType appears in m_showOnApplicationType,
 * and deactivates it in Awake otherwise. The check reads the value stored by Construct, so
 * injection has to run before Awake.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts
{
    public class ApplicationSpecificSettingsButton : MonoBehaviour
    {
        [SerializeField] private List<ApplicationType> m_showOnApplicationType;

        [SerializeField] private bool m_excludeQuest2;

        private ApplicationType m_applicationType;

        [Inject]
        private void Construct(ApplicationType applicationType)
        {
            m_applicationType = applicationType;
        }

        private void Awake()
        {
            // With an empty list, Contains is false and the object is always hidden.
            bool activeState = m_showOnApplicationType.Contains(m_applicationType);

            gameObject.SetActive(activeState);
        }
    }
}
