/*
 * Grows a transform on hover and shrinks it back on exit. The default scale is captured in Awake
 * and restored in OnEnable. Both tween targets come from that stored scale, so repeated hovers
 * don't compound. The target is m_targetTransform when set, otherwise this object's own transform.
 */
using Talneto.LanraTixPlatform.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Unity.Extensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Talneto.LanraTix.HEAD.Systems.UIControls
{
    public class ScaleOnHover : HoverHandler
    {
        [SerializeField, Space]
        private float m_sizeIncrease = 1.1f;
        [SerializeField] private float m_animationTime = 0.3f;

        [SerializeField] private Transform m_targetTransform;
        private Vector3 m_defaultSize;

        public Transform TargetTransform => m_targetTransform != null ? m_targetTransform : transform;

        private void Awake()
        {
            m_defaultSize = TargetTransform.localScale;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            TargetTransform.localScale = m_defaultSize;
        }

        public override void OnHoverEnter(PointerEventData eventData)
        {
            // The current position and rotation are passed unchanged, so only the scale moves.
            // Example: a default scale of (1, 1, 1) with m_sizeIncrease 1.1 tweens to (1.1, 1.1,
            // 1.1) over 0.3 s.
            TargetTransform.MoveLocalTransform(TargetTransform.localPosition,
                TargetTransform.localRotation,
                m_defaultSize * m_sizeIncrease,
                time: m_animationTime,
                ease: Ease.OutQuint);
        }

        public override void OnHoverExit(PointerEventData eventData)
        {
            TargetTransform.MoveLocalTransform(TargetTransform.localPosition,
                TargetTransform.localRotation,
                m_defaultSize,
                time: m_animationTime,
                ease: Ease.OutQuint);
        }
    }
}
