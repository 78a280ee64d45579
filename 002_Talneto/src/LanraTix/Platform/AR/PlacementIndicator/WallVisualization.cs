/*
 * Plays a wall reveal: the mask grows from zero height to its inspector size, then the canvas
 * fades out and the optional callback runs.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class WallVisualization : MonoBehaviour
	{
		public Ease animEase;

		[Header("References")]
		public CanvasGroup canvas;
		public RectTransform maskRect;
		[Header("Settings")]
		public float animDuration = 1f;

		private Vector2 rectSizeOpen;
		private Vector2 rectSizeClosed;

		private void Start()
		{
			// Captured in Start, so VisualizeWall must run after Start; e.g. a size of (800, 600)
			// gives a closed size of (800, 0).
			rectSizeOpen = maskRect.sizeDelta;
			rectSizeClosed = new Vector2(maskRect.sizeDelta.x, 0f);

			canvas.alpha = 0f;
		}

		[Button]
		public void VisualizeWall(Action _callback = null)
		{
			canvas.alpha = 1f;
			maskRect.DOSizeDelta(rectSizeOpen, animDuration).From(rectSizeClosed).SetEase(animEase)
				.OnComplete(() => canvas.DOFade(0f, animDuration).OnComplete(()
				=>
				{
					_callback?.Invoke();
				}));
		}

		public void VisualizeWall(Vector3 position, Quaternion rotation, Action _callback = null)
		{
			transform.position = position;
			transform.rotation = rotation;
			VisualizeWall(_callback);
		}
	}
}
