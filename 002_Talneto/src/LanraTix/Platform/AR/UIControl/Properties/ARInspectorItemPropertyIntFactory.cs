/*
 * Creates an inspector integer field by cloning the int label prefab from Resources, writing the
 * item label into the helper's Label text component and binding the config helper to an int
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
    /// Factory responsible for creating a ARInspectorItemPropertyIntFactory control
    /// </summary>
    public class ARInspectorItemPropertyIntFactory : IInspectorItemPropertyIntFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel propertyItemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorIntLabelAsset")) as GameObject;
            ARInspectorIntLabelConfigHelper intLabelConfig = item.GetComponent<ARInspectorIntLabelConfigHelper>();
            // The caption is assigned straight onto the text component, while the integer value
            // reaches the control only through the int connection set on the next line.
            intLabelConfig.Label.text = inspectorItemFactoryDto.ItemLabel;
            intLabelConfig.UiConnection = new PropertyViewModelConnection<int>(
                propertyItemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }
    }
}
