/*
 * Shows a world-space pointer toward one compass point of interest. Initialize takes the point's
 * name, target and colour, subscribes to the target's destroy message and fades the pointer in.
 * Each LateUpdate turns the pointer toward the target, scales its width by the inverse of the
 * horizontal distance and prints that distance. When the target is destroyed, the handler
 * unsubscribes and fades the pointer out, and the fade's completion callback then destroys the
 * pointer's own game object.
 */
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using DG.Tweening;
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.UIAura
{
    public class PointOfInterestPointer : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private MeshRenderer m_pointerMeshRenderer;
        [SerializeField] private Transform m_pointerVisual;
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private TMP_Text m_pointerText;
        [SerializeField] private TMP_Text m_distanceText;

        [Header("Settings")]
        [SerializeField] private float m_pointerMaxAlpha = 0.5f;
        [SerializeField] private float m_animateDuration = 1;
        [SerializeField] private float m_pointerWidthFactor = 3f;

        /// <summary>
        /// Relay component on the target that raises _OnDestroy, kept so OnTargetDestroyed can
        /// unsubscribe from the same instance it subscribed to.
        /// </summary>
        private MonoBehaviourMessages m_targetMonoBehaviourMessages;

        public Transform Target { get; private set; }

        private void Awake()
        {
            m_pointerMeshRenderer.material.color.SetAlpha(0);
            m_canvasGroup.alpha = 0f;
        }

        public void Initialize(Talneto.LanraTix.Platform.Unity.Compass.PointOfInterest poiData)
        {
            m_pointerText.text = poiData.Name;
            Target = poiData.Target;
            
            // GetOrAddComponent reuses a relay that is already there, so several pointers aimed at
            // one target share it and each adds its own handler.
            m_targetMonoBehaviourMessages = Target.gameObject.GetOrAddComponent<MonoBehaviourMessages>();
            m_targetMonoBehaviourMessages._OnDestroy += OnTargetDestroyed;

            Color poiColor = poiData.PointerColor;
            m_pointerMeshRenderer.material.color = poiColor;

            TogglePointer(true);
        }

        private void OnTargetDestroyed()
        {
            m_targetMonoBehaviourMessages._OnDestroy -= OnTargetDestroyed;

            // Destruction waits for the canvas fade's completion callback, so the fade-out plays
            // before the object disappears.
            TogglePointer(false, () => 
            {
                DestroyImmediate(gameObject);
            });
        }

        /// <summary>
        /// Both fades last m_animateDuration, but only the canvas-group tween carries the callback.
        /// With m_pointerMaxAlpha at 0.5, showing fades to 0.5 and hiding fades to 0.
        /// </summary>
        public void TogglePointer(bool setActive, Action onCompleteAction = null)
        {
            float alpha = setActive ? m_pointerMaxAlpha : 0;
            m_pointerMeshRenderer.material.DOFade(alpha, m_animateDuration);
            m_canvasGroup.DOFade(alpha, m_animateDuration)
                .OnComplete(() => 
                {
                    onCompleteAction?.Invoke();
                });
        }

        public void LateUpdate()
        {
            if (Target != null)
            {
                // The root uses its own height as the look-at y, so it only turns around the
                // vertical axis; the inner visual then tilts toward the target's real height.
                transform.LookAt(new Vector3(Target.position.x, transform.position.y, Target.position.z));
                m_pointerVisual.transform.LookAt(new Vector3(Target.position.x, Target.position.y, Target.position.z));
                
                float distance = Vector2.Distance(transform.HorizontalPosition(), Target.HorizontalPosition());
                
                // Width is inversely proportional to distance and clamped to [0.5, 2]. With a
                // factor of 3, the width is 2 at 1.5 m and 0.5 at 6 m; at 20 m it is 0.15, which
                // the clamp raises to 0.5.
                float pointerWidth = m_pointerWidthFactor / distance;
                m_pointerVisual.localScale = new Vector3(Mathf.Clamp(pointerWidth, 0.5f, 2), 1, 1);

                // Invariant culture keeps a dot as the decimal separator, so 12.345 shows as
                // "(12.3 m)".
                m_distanceText.text = $"({distance.ToString("F1", CultureInfo.InvariantCulture)} m)";
            }
        }
    }
}
