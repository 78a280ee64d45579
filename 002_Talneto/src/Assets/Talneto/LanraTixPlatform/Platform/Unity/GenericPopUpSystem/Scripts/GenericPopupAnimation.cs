/*
 * Staggers a popup's elements in and out with DOTween. AnimateIn shows the object and, for each
 * fade-in group in list order, slides it up from FadeMoveDistance below its resting place while
 * fading it to opaque. AnimateOut slides and fades each fade-out group downward, then restores the
 * cached positions and hides the object. popupActive turns each call into a no-op when the popup
 * is already in that state. Only AnimateIn fills the position cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupAnimation : MonoBehaviour
    {
        [SerializeField] private List<CanvasGroup> m_fadeInElementsList = new List<CanvasGroup>();
        [SerializeField] private List<CanvasGroup> m_fadeOutElementsList = new List<CanvasGroup>();
        /// <summary>
        /// Element i starts at i * FadeInterval, so with 0.2 the third element starts at 0.4 s.
        /// </summary>
        [SerializeField] private float FadeInterval = 0.2f;
        [SerializeField] private float FadeDuration = 0.5f;
        [SerializeField] private float FadeMoveDistance = 50;
        [SerializeField] private DG.Tweening.Ease FadeMoveEase = Ease.OutQuint;

        private bool popupActive = false;
        private Vector3[] startPositions;

        public void Start()
        {
            // Skips hiding when AnimateIn already ran before Start, so an opened popup is not
            // switched off.
            if (popupActive) return;
            HideAllElements();
        }

        private void HideAllElements()
        {
            foreach (var canvasGroup in m_fadeInElementsList)
            {
                canvasGroup.alpha = 0f;
            }
            this.gameObject.SetActive(false);
        }

        private void CacheStartPositions()
        {
            // Positions are stored in concatenated fade-in then fade-out order.
            // ResetToStartPositions reads them back by index in the same order, so both lists must
            // stay unchanged between the two calls.
            startPositions = m_fadeInElementsList.Concat(m_fadeOutElementsList)
                .Select(e => e.transform.localPosition).ToArray();
        }

        private void ResetToStartPositions()
        {
            int index = 0;
            foreach (var element in m_fadeInElementsList.Concat(m_fadeOutElementsList))
            {
                element.transform.localPosition = startPositions[index];
                index++;
            }
        }

        public async Task AnimateIn()
        {
            if (popupActive)
                return;

            CacheStartPositions();
            popupActive = true;
            // Zeroes every fade-in alpha so each fade starts from transparent; the object is then
            // reactivated.
            HideAllElements();
            this.gameObject.SetActive(true);

            var animSequence = DOTween.Sequence();
            var i = 0;
            foreach (var element in m_fadeInElementsList)
            {
                var from = element.transform.localPosition;
                from.y -= FadeMoveDistance;
                
                // From() runs the move from the offset position to the current one, so with a
                // distance of 50 the element rises 50 units into place.
                animSequence.Insert(i * FadeInterval, element.transform.DOLocalMove(element.transform.localPosition,FadeDuration)
                    .From(from).SetEase(FadeMoveEase));
                
                animSequence.Insert(i * FadeInterval, element.DOFade(1, FadeDuration));
                i++;
            }

            await animSequence.AsyncWaitForCompletion();
        }

        public async Task AnimateOut()
        {
            if (!popupActive)
                return;

            var animSequence = DOTween.Sequence();
            var i = 0;
            foreach (var element in m_fadeOutElementsList)
            {
                var to = element.transform.localPosition;
                to.y -= FadeMoveDistance;
                // The out animation takes half of FadeDuration, e.g. 0.25 s with the default 0.5.
                animSequence.Insert(i * FadeInterval, element.transform.DOLocalMove(to, FadeDuration * 0.5f).SetEase(FadeMoveEase));
                    
                animSequence.Insert(i * FadeInterval, element.DOFade(0, FadeDuration * 0.5f));

                i++;
            }

            await animSequence.AsyncWaitForCompletion();

            // Undoes the downward offset so the next AnimateIn caches resting positions rather
            // than shifted ones.
            ResetToStartPositions();
            HideAllElements();
            popupActive = false;
        }
    }
}
