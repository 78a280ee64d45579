using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Platform.MRTK.UIControls
{
    public class HelpManager : MonoBehaviour
    {
        [SerializeField]
        private Image InfoImage;

        [SerializeField]
        private TMP_Text BuildNumberText;
        [SerializeField]
        private TMP_Text CopyrightYear;

        private IDisplayStringSettings m_displayStringSettings;

        [Inject]
        public void Construct(IDisplayStringSettings displayStringSettings)
        {
            m_displayStringSettings = displayStringSettings;
        }

        /// <summary>
        /// Runs in Start, so injected settings are already assigned before they are read.
        /// </summary>
        void Start()
        {
            BuildNumberText.text = m_displayStringSettings.AppInfoText.BuildVersionWithBuildNumberText;

            CopyrightYear.text = m_displayStringSettings.AppInfoText.CopyrightText;
            InfoImage.sprite = ApplicationConstants.ApplicationInfo;

        }


    }
}
