/*
 * Base for main-menu components that work only in some application types. In Awake, the injected
 * ApplicationType is checked against a serialized list. The linked button is turned on or off to
 * match, and the subclass hooks SafeAwake and SafeOnDestroy run only when the type is in the list.
 * Construct must be injected before Awake, or the check sees the enum's default value.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Platform.Unity.MainMenu
{
    public abstract class MainMenuButton : MonoBehaviour
    {
        public abstract void ToggleButton(bool doEnable);
    }
    
    public abstract class ShowOnApplicationType : MonoBehaviour
    {
        [SerializeField]
        private List<ApplicationType> m_applicableApplicationTypes;

        [SerializeField]
        private MainMenuButton m_mainMenuButton;

        private ApplicationType m_applicationType;

        [Inject]
        private void Construct(ApplicationType applicationType)
        {
            this.m_applicationType = applicationType;
        }

        private void Awake()
        {
            // The button is toggled in both cases, so it is disabled for application types that
            // are not in the list.
            m_mainMenuButton.ToggleButton(m_applicableApplicationTypes.Contains(m_applicationType));
            if (m_applicableApplicationTypes.Contains(m_applicationType))
                SafeAwake();
        }

        private void OnDestroy()
        {
            // This repeats the Awake check, so SafeOnDestroy runs only for objects whose SafeAwake
            // ran.
            if (m_applicableApplicationTypes.Contains(m_applicationType)) 
                SafeOnDestroy();
        }

        protected abstract void SafeAwake();
        protected abstract void SafeOnDestroy();
    }
}
