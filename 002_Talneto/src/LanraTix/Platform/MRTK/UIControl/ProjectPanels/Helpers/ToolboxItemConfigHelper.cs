/*
 * Base component that gives toolbox items a TextMeshPro Label reference.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using TMPro;
    using UnityEngine;
    public abstract class ToolboxItemConfigHelper : MonoBehaviour
    {
        public TextMeshPro Label;
    }
}
