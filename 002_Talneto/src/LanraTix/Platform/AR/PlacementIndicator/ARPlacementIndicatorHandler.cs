/*
 * Moves the shared indicator root to a pose, instantly or with an eased tween. It shows the one of
 * four indicators that matches the plane orientation and whether a wall was already selected, and
 * hides the other three.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using DG.Tweening;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class ARPlacementIndicatorHandler : MonoBehaviour
	{
		public Ease ease;

		[Header("Settings")]
		public float smoothness = 0.5f;

		[Foldout("References")]
		public ARPlacementIndicator horizontalIndicator;
		[Foldout("References")]
		public ARPlacementIndicator verticalIndicator;
		[Foldout("References")]
		public ARPlacementIndicator horizontalFloorSelectIndicator;
		[Foldout("References")]
		public ARPlacementIndicator verticalFloorSelectIndicator;

		private List<ARPlacementIndicator> indicators;

		private void Awake()
		{
			// Built in Awake from the inspector references, so all four must be assigned before
			// HideAllIndicators or ShowIndicator runs.
			indicators = new List<ARPlacementIndicator>()
			{
				horizontalIndicator,
				verticalIndicator,
				horizontalFloorSelectIndicator,
				verticalFloorSelectIndicator
			};
		}

		public void MoveTo(Vector3 position, Quaternion rotation, bool instant = false)
		{
			if(instant)
			{
				transform.SetPositionAndRotation(position, rotation);
				return;
			} 

			// Each call starts new position and rotation tweens of smoothness seconds toward the
			// target, using the same ease.
			transform.DOMove(position, smoothness).SetEase(ease);
			transform.DORotateQuaternion(rotation, smoothness).SetEase(ease);
		}

		public void HideAllIndicators(bool instant)
		{
			foreach (var indicator in indicators)
			{
				if (instant)
					indicator.HideIndicator_Instant();
				else
					indicator.HideIndicator();
			}
		}

		/// <summary>
		/// A NotSet orientation changes nothing.
		/// </summary>
		public void ShowIndicator(PlaneOrientation orientation, bool hasSelectedWall)
		{
			if (orientation == PlaneOrientation.Horizontal)
			{
				if (!hasSelectedWall)
					ShowIndicator(horizontalIndicator);
				else
					ShowIndicator(horizontalFloorSelectIndicator);
			}

			else if (orientation == PlaneOrientation.Vertical)
			{
				if (!hasSelectedWall)
					ShowIndicator(verticalIndicator);
				else
					ShowIndicator(verticalFloorSelectIndicator);
			}
		}

		private void ShowIndicator(ARPlacementIndicator indicatorToShow)
		{
			// Non-selected indicators fade out while the chosen one fades in, so a switch
			// cross-fades.
			foreach (var indicator in indicators)
			{
				if (indicator == indicatorToShow)
					indicator.ShowIndicator();
				else
					indicator.HideIndicator();
			}
		}
	}
}
