/*
 * Builds an inspector label for a property item by cloning the label prefab, writing the item
 * label into its config helper and binding it to a string property of the property view model.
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
    /// The ARInspectorItemPropertyLabelFactory create a label for the inspector
    /// </summary>
    public class ARInspectorItemPropertyLabelFactory : IInspectorItemPropertyLabelFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel itemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(Resources.Load("Prefabs\\UIControls\\ARInspectorLabelAsset")) as GameObject;
            var inspectorLabelItemConfigHelper = item.GetComponent<ARInspectorLabelItemConfigHelper>();
            inspectorLabelItemConfigHelper.Text = inspectorItemFactoryDto.ItemLabel;
            // Differs from the item label factory only in taking an IPropertyItemViewModel and
            // binding with PropertyViewModelConnection instead of ItemViewModelConnection.
            inspectorLabelItemConfigHelper.UiConnection = new PropertyViewModelConnection<string>(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }

    }
}
