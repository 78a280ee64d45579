/*
 * Holds references to the value and title TextMeshPro labels of an inspector numeric entry.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using TMPro;
    using UnityEngine;
    public class InspectorPanelNumericValue : MonoBehaviour
    {
        public TextMeshPro ValueLabel;
        public TextMeshPro TitleLabel;
    }

}
