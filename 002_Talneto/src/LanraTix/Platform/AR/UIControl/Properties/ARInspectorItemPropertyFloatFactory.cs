/*
 * Creates an inspector float field by cloning the float label prefab from Resources, writing the
 * item label into the helper's Label text component and binding the config helper to a float
 * property of the view model.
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
    /// Factory responsible for creating a ARInspectorItemPropertyFloatFactory control
    /// </summary>
    public class ARInspectorItemPropertyFloatFactory : IInspectorItemPropertyFloatFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel propertyItemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorFloatLabelAsset")) as GameObject;
            ARInspectorFloatLabelConfigHelper floatLabelConfig = item.GetComponent<ARInspectorFloatLabelConfigHelper>();
            // The caption is assigned straight onto the text component, while the numeric value
            // reaches the control only through the float connection set on the next line.
            floatLabelConfig.Label.text = inspectorItemFactoryDto.ItemLabel;
            floatLabelConfig.UiConnection = new PropertyViewModelConnection<float>(
                propertyItemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }
    }
}
