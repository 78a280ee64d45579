/*
 * Enables or disables its own GameObject when placement starts and when the room is placed, as
 * chosen per event in the inspector. Placement starts on first placement or on reposition. Any
 * other EnableAction value leaves the object unchanged.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Services;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class ReactOnPlacement : MonoBehaviour
	{
		private IPlacementService m_placementService;

		public EnableAction OnStartPlacing = EnableAction.Disable;
		public EnableAction OnEndPlacing = EnableAction.Enable;

		/// <summary>
		/// Subscribed in Awake and removed in OnDestroy rather than on enable and disable, so the
		/// object still hears EndPlacing after StartPlacing has deactivated it.
		/// </summary>
		private void Awake()
		{
			m_placementService = ServiceContainer.Instance.GetService<IPlacementService>();
			m_placementService.OnStartFirstPlacement += StartPlacing;
			m_placementService.OnRepositionRoom += StartPlacing;
			m_placementService.OnRoomPlaced += EndPlacing;
		}

		private void OnDestroy()
		{
			m_placementService.OnStartFirstPlacement -= StartPlacing;
			m_placementService.OnRepositionRoom -= StartPlacing;
			m_placementService.OnRoomPlaced -= EndPlacing;
		}

		private void StartPlacing()
		{
			if (OnStartPlacing == EnableAction.Enable)
				gameObject.SetActive(true);
			else if (OnStartPlacing == EnableAction.Disable)
				gameObject.SetActive(false);
		}

		private void EndPlacing()
		{
			if (OnEndPlacing == EnableAction.Enable)
				gameObject.SetActive(true);
			else if (OnEndPlacing == EnableAction.Disable)
				gameObject.SetActive(false);
		}
	}
}
