/*
 * Spawns one PointOfInterestPointer under PointersParent for each point of interest the compass
 * service reports, and hands it that point's data. From then on, the pointer handles its own
 * fading and destruction. The subscription is made in Awake and removed in OnDestroy.
 */
using Talneto.LanraTix.Platform.Unity.Compass;
using Talneto.LanraTix.Platform.Unity.Compass.Services;
using Zenject;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.UIAura
{
    public class UICompass : MonoBehaviour
    {
        public Transform PointersParent;
        public PointOfInterestPointer CompassPointerPrefab;

        private ICompassService m_uiCompassService;

        public int ProjectCloseCallbackIndex => 100;

        [Inject]
        public void Construct(ICompassService compassService)
        {
            m_uiCompassService = compassService;
        }

        private void Awake()
        {
            m_uiCompassService.CompassPoIAdded += OnCompassPoIAdded;
        }

        private void OnDestroy()
        {
            m_uiCompassService.CompassPoIAdded -= OnCompassPoIAdded;
        }

        private void OnCompassPoIAdded(PointOfInterest poiData)
        {
            PointOfInterestPointer pointer = Instantiate(CompassPointerPrefab, PointersParent);
            pointer.Initialize(poiData);
        }
    }
}
