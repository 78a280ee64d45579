/*
 * Shows and hides the shared popup view in response to events from the injected popup service.
 * Awake subscribes to the service and hands it the inspector-configured popups, then starts the
 * view hidden. ShowPopup and HidePopupAsync share a single tween field, so each new fade cancels
 * the previous one.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts.Services;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupController : MonoBehaviour
    {
        public IGenericPopupService m_genericPopupService;

        [SerializeField]
        private GenericPopupComposition m_genericPopupComposition;

        [SerializeField]
        private GenericPopupBuilder[] popups;

        [SerializeField]
        private CanvasGroup canvasGroup;

        private Tween m_hideShowTween;

        /// <summary>
        /// Awake uses the service, so injection must happen before Awake runs.
        /// </summary>
        [Inject]
        private void Construct(IGenericPopupService genericPopupService)
        {
            m_genericPopupService = genericPopupService;
        }

        private void Awake()
        {
            m_genericPopupService.OnShowPopup += genericPopupService_OnShowPopup;
            m_genericPopupService.OnHidePopup += genericPopupService_OnHidePopup;

            m_genericPopupService.InitializedPopups(popups);

            canvasGroup.alpha = 0.0f;
            // The view starts invisible and inactive until the service raises a show event.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            m_genericPopupService.OnShowPopup -= genericPopupService_OnShowPopup;
            m_genericPopupService.OnHidePopup -= genericPopupService_OnHidePopup;
        }

        private void genericPopupService_OnHidePopup(float duration)
        {
            HidePopupAsync(duration);
        }

        private void genericPopupService_OnShowPopup(GenericPopupBuilder obj)
        {
            ShowPopup(obj);
        }

        public void ShowPopup(GenericPopupBuilder obj)
        {
            // Killing the running tween stops a pending hide's OnComplete from deactivating the
            // object after it has been shown again.
            m_hideShowTween?.Kill();

            canvasGroup.alpha = 0.0f;
            gameObject.SetActive(true);

            m_genericPopupComposition.Set(obj);

            // The fade-in always takes 0.3 seconds, whereas the hide duration comes from the
            // caller.
            m_hideShowTween = canvasGroup.DOFade(1.0f, 0.3f);
        }

        public void HidePopupAsync(float duration)
        {
            m_hideShowTween?.Kill();

            // The object is deactivated only when the fade finishes. A show that kills this tween
            // first leaves it active.
            m_hideShowTween = canvasGroup
                .DOFade(0.0f, duration)
                .OnComplete(() => gameObject.SetActive(false));
        }
    }
}
