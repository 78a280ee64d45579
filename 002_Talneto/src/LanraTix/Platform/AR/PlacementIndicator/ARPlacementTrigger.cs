/*
 * Forwards a pointer click on this object to the placement service as a placement request. The
 * service is looked up from the ServiceContainer in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Services;

namespace Talneto.LanraTix.Platform.AR.PlacementIndicator
{
	public class ARPlacementTrigger : MonoBehaviour, IPointerClickHandler
	{
		private IPlacementService placementService;

		private void Awake()
		{
			placementService = ServiceContainer.Instance.GetService<IPlacementService>();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			placementService.TriggerPlacementRequest();
		}
	}
}
