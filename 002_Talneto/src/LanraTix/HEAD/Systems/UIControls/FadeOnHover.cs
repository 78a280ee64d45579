/*
 * Fades an optional canvas group and an optional image between a normal and a hover alpha as the
 * pointer enters and leaves. OnEnable sets both to the normal alpha at once, without animation,
 * and either reference may be left empty.
 */
using Talneto.LanraTixPlatform.Platform.Unity.UIControl;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Talneto.LanraTix.HEAD.Systems.UIControls
{
    public class FadeOnHover : HoverHandler
    {
        [SerializeField, Space]
        private float m_normalAlpha = 0.5f;
        [SerializeField] private float m_hoverAlpha = 1f;
        [SerializeField] private float m_animationTime = 0.3f;

        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private Image m_image;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_canvasGroup)
            {
                m_canvasGroup.alpha = m_normalAlpha;
            }
            if (m_image)
            {
                m_image.SetAlpha(m_normalAlpha);
            }
        }

        public override void OnHoverEnter(PointerEventData eventData)
        {
            FadeVisuals(m_hoverAlpha);
        }

        public override void OnHoverExit(PointerEventData eventData)
        {
            FadeVisuals(m_normalAlpha);
        }

        /// <summary>
        /// With the defaults, hover enter moves alpha from 0.5 to 1 and exit brings it back to 0.5,
        /// each over 0.3 s. Both visuals share the target and duration, and a missing one is
        /// skipped.
        /// </summary>
        private void FadeVisuals(float newAlpha)
        {
            if (m_canvasGroup != null)
            {
                m_canvasGroup.DOFade(newAlpha, m_animationTime);
            }
            if (m_image != null)
            {
                m_image.DOFade(newAlpha, m_animationTime);
            }
        }
    }
}
