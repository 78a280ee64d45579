/*
 * Builds an inspector label by cloning the label prefab from Resources, writing the item label
 * into its config helper as text, and binding that helper to the item view model through a string
 * connection keyed by the item label and property name.
 */
using UnityEngine;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// The ARInspectorItemLabelFactory create a label for the inspector
    /// </summary>
    public class ARInspectorItemLabelFactory : IInspectorItemLabelFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            // Instantiate makes a fresh scene copy on every call, so each Create returns a new
            // object and the loaded prefab itself is left untouched.
            var item = Object.Instantiate(Resources.Load("Prefabs\\UIControls\\ARInspectorLabelAsset")) as GameObject;
            ARInspectorLabelItemConfigHelper inspectorLabelItemConfigHelper = item.GetComponent<ARInspectorLabelItemConfigHelper>();
            inspectorLabelItemConfigHelper.Text = inspectorItemFactoryDto.ItemLabel;
            // The generic ItemViewModelConnection is used here because this factory receives a
            // plain IItemViewModel rather than a property view model.
            inspectorLabelItemConfigHelper.UiConnection = new ItemViewModelConnection<string>(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }

    }
}
