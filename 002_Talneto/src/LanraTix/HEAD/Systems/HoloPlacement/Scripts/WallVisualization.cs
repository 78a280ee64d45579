/*
 * Reveals a wall overlay by growing a mask's height from zero to its original size, then fades the
 * whole canvas out. Awake records the open size and hides the canvas, so VisualizeWall relies on
 * Awake having run.
 */
using DG.Tweening;
using UnityEngine;
using NaughtyAttributes;

namespace Talneto.LanraTix.HEAD.Systems.HoloPlacement.Scripts
{
    public class WallVisualization : MonoBehaviour
    {
        [Header("References")]
        public CanvasGroup canvas;
        public RectTransform maskRect;

        [Header("Settings")]
        public float animDuration = 1;
        public Ease animEase;

        private Vector2 rectSizeOpen;
        private Vector2 rectSizeClosed;

        private void Awake()
        {
            rectSizeOpen = maskRect.sizeDelta;
            rectSizeClosed = new Vector2(maskRect.sizeDelta.x, 0);
            canvas.alpha = 0;
        }

        [Button]
        public void VisualizeWall(System.Action _callback = null)
        {
            canvas.alpha = 1;
            // This runs in two steps of animDuration each. With the default of 1, the mask opens
            // over 1 s and the fade takes another 1 s, so the callback fires about 2 s after the
            // call.
            maskRect.DOSizeDelta(rectSizeOpen, animDuration).From(rectSizeClosed).SetEase(animEase).OnComplete(() =>
            {
                canvas.DOFade(0, animDuration).OnComplete(() =>
                {
                    _callback?.Invoke();
                });
            });
        }
    }
}//NAMESPACE
