/*
 * Holds an inspector-set position and scale for an inspector panel's attributes collection, as two
 * Vector3 fields.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using UnityEngine;

    public class InspectorPanelConfigHelper : MonoBehaviour
    {
        [Header("Attributes Collection Position and Scale")]
        public Vector3 AttributesCollectionPosition;
        public Vector3 AttributesCollectionScale;
    }
}
