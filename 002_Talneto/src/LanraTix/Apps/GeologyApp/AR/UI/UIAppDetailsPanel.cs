using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    public class UIAppDetailsPanel : MultilayoutController
    {
        public MultilayoutButton btnBack;
        public MultilayoutTextMeshPro AppVersion;
        public MultilayoutTextMeshPro AppName;
        public MultilayoutTextMeshPro AppYear;
        public MultilayoutImage AppInfoImage;
        public CanvasGroup m_animGroup;
        public UIMenuScreenAnimationHandler m_animHandler;
        private Talneto.LanraTix.Platform.Unity.Settings.IDisplayStringSettings m_displayStringSettings;

        protected override void Awake()
        {
            base.Awake();
            // The task returned by Close is discarded, so the click does not wait for the
            // animation.
            btnBack.AddListenerToClick(() => Close());
            // This must be set before SetInfo reads it; Start, which calls SetInfo, runs after
            // Awake.
            m_displayStringSettings = Platform.Core.Services.ServiceContainer.Instance.GetService<Talneto.LanraTix.Platform.Unity.Settings.IDisplayStringSettings>();
        }

        private void Start()
        {
            if (!Application.isPlaying) return;
            SetInfo();
        }

        public void SetInfo()
        {
            AppName.SetText(Platform.Unity.Application.ApplicationConstants.AppName);
            AppYear.SetText(m_displayStringSettings.AppInfoText.CopyrightText);
            // The same sprite is assigned to both images of the pair.
            AppInfoImage.SetOnBoth((x) => x.sprite = Platform.Unity.Application.ApplicationConstants.ApplicationInfo);
        }

        public async Task Open()
        {
            gameObject.SetActive(true);
            await m_animHandler.AnimateIn();
        }

        public async Task Close()
        {
            await m_animHandler.AnimateOut(null);
            gameObject.SetActive(false);
        }
    }
}
