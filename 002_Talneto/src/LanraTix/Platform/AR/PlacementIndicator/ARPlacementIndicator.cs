/*
 * Fades and scales one placement indicator in and out with DOTween, and m_showingIndicator makes
 * repeated show or hide calls no-ops. The hide fade tween is stored, so a later show or instant
 * hide can kill it before its completion callback deactivates the canvas.
 */
using UnityEngine;
using DG.Tweening;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class ARPlacementIndicator : MonoBehaviour
	{
		[Header("Settings")]
		public float fadeDuration = 0.5f;

		[Header("References")]
		public CanvasGroup canvas;
		public Transform icon;

		private bool m_showingIndicator;
		private Tween m_tween;

		private void Start()
		{
			// Starts hidden; only ShowIndicator activates the canvas.
			canvas.gameObject.SetActive(false);
		}

		public void ShowIndicator()
		{
			if (m_showingIndicator)
				return;
			else
				m_showingIndicator = true;

			if (m_tween != null)
				m_tween.Kill();

			canvas.gameObject.SetActive(true);
			icon.DOScale(1f, fadeDuration);
			canvas.DOFade(1f, fadeDuration).From(0f);
		}

		public void HideIndicator()
		{
			if (!m_showingIndicator)
				return;
			else
				m_showingIndicator = false;

			icon.DOScale(0f, fadeDuration);
			m_tween = canvas.DOFade(0f, fadeDuration).OnComplete(()
				=>
				{
					canvas.gameObject.SetActive(false);
				});
		}

		public void HideIndicator_Instant()
		{
			m_showingIndicator = false;

			if (m_tween != null)
				m_tween.Kill();

			canvas.gameObject.SetActive(false);
		}
	}
}
