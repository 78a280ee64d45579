/*
 * Holds inspector-set positions and scales for an explorer panel's type collection and item
 * collection, exposed as Vector3 fields under two header groups.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using UnityEngine;

    public class ExplorerPanelConfigHelper : MonoBehaviour
    {
        [Header("Type Collection Position and Scale")]
        public Vector3 TypeCollectionPosition;
        public Vector3 TypeCollectionScale;

        [Header("Item Collection Position and Scale")]
        public Vector3 ItemCollectionPosition;
        public Vector3 ItemCollectionScale;
    }
}
