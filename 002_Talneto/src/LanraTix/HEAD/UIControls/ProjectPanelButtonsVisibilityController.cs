/*
 * Hides a panel of buttons while saving and shows it for any other progress type, animating only
 * its Y scale. Zenject's Construct subscribes to progress-type changes and OnDestroy unsubscribes.
 * Awake starts the panel flattened and inactive. Show resets the flat scale, activates the panel
 * and grows Y to 1 after the configured delay. Hide shrinks Y to 0 and then deactivates the panel.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Geology.Unity.Application;

namespace Talneto.LanraTix.HEAD.UIControls
{
    public class ProjectPanelButtonsVisibilityController : MonoBehaviour
    {
        private Tween m_tweenAnim;

        private IProgressMonitorService m_progressMonitorService;
        private AnimationSettings m_animationSettings;

        [Inject]
        private void Construct(IProgressMonitorService progressMonitor, AnimationSettings animSettings)
        {
            m_progressMonitorService = progressMonitor;
            m_animationSettings = animSettings;

            m_progressMonitorService.ProgressTypeUpdated += OnProgressTypeUpdated;
        }

        private void Awake()
        {
            // Vector3.one minus Vector3.up is (1, 0, 1): full width and depth with zero height.
            // This is the closed pose used before showing and after hiding.
            transform.localScale = Vector3.one - Vector3.up;
            gameObject.SetActive(false);
        }

        public void OnDestroy()
        {
            m_progressMonitorService.ProgressTypeUpdated -= OnProgressTypeUpdated;
        }

        private void OnProgressTypeUpdated(ProgressType type)
        {
            if (type == ProgressType.SAVING)
            {
                Hide();
                return;
            }

            Show();
        }

        private void Hide()
        {
            AnimateBar(Vector3.zero.y).OnComplete(() =>
            {
                transform.localScale = Vector3.one - Vector3.up;
                gameObject.SetActive(false);
            });
        }

        private void Show()
        {
            transform.localScale = Vector3.one - Vector3.up;
            gameObject.SetActive(true);
            AnimateBar(Vector3.one.y).SetDelay(m_animationSettings.GeneralLoadingVisualsDelay);
        }

        private Tween AnimateBar(float endValue)
        {
            // Killing the previous tween keeps show and hide from fighting. A killed hide never
            // runs its completion, so a show that arrives mid-hide leaves the object active.
            m_tweenAnim?.Kill();

            m_tweenAnim = transform.DOScaleY(endValue, m_animationSettings.GeneralLoadingShowDuration).SetEase(Ease.OutBack);
            return m_tweenAnim;
        }
    }
}
