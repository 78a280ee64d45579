/*
 * Shows a set of objects while the pointer hovers over this element, optionally fading them
 * through paired canvas groups. OnEnable deactivates every target and sets every listed canvas
 * group's alpha to zero. Hover enter activates the targets and, with fading on, fades their groups
 * to 1. Hover exit fades them to 0 and deactivates each target when its fade completes.
 */
using System.Collections.Generic;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Talneto.LanraTix.HEAD.Systems.UIControls
{
    public class ActivateObjectsOnHover : HoverHandler
    {
        [SerializeField]
        private List<GameObject> m_targetObjects = new List<GameObject>();
        [SerializeField, ShowIf("m_fadeGameObject")]
        private float m_fadeDuration = 0.2f;

        [SerializeField]
        private bool m_fadeGameObject;
        [SerializeField, ShowIf("m_fadeGameObject")]
        private List<CanvasGroup> m_canvasGroups;

        protected override void OnEnable()
        {
            base.OnEnable();
            foreach (GameObject targetObject in m_targetObjects)
            {
                targetObject.SetActive(false);
            }
            foreach (CanvasGroup canvasGroup in m_canvasGroups)
            {
                canvasGroup.alpha = 0f;
            }
        }

        public override void OnHoverEnter(PointerEventData eventData)
        {
            // Targets and canvas groups are matched by index. With fading on, m_canvasGroups needs
            // at least as many entries as m_targetObjects, in the same order.
            for (int i = 0; i < m_targetObjects.Count; i++)
            {
                // Each target's own running fade is killed before a new one starts on its canvas
                // group.
                m_targetObjects[i].SetActive(true);
                if (m_fadeGameObject)
                {
                    m_canvasGroups[i].DOKill();
                    m_canvasGroups[i].DOFade(1f, m_fadeDuration);
                }
            }
        }

        public override void OnHoverExit(PointerEventData eventData)
        {
            for (int i = 0; i < m_targetObjects.Count; i++)
            {
                if (m_fadeGameObject)
                {
                    m_canvasGroups[i].DOKill();
                    // The target is copied into a local because the lambda would otherwise capture
                    // the shared loop variable i and read it after the loop has ended. A later
                    // hover enter kills this fade-out, so its callback doesn't hide the object
                    // again.
                    GameObject o = m_targetObjects[i];
                    m_canvasGroups[i].DOFade(0, m_fadeDuration).OnComplete(() =>
                    {
                        o.SetActive(false);
                    });
                }
            }
        }
    }
}
