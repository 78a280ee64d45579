/*
 * Creates an inspector string field by cloning the string prefab from Resources, writing the item
 * label into its config helper as text and binding the helper to a string property of the property
 * view model.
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
    /// The ARInspectorItemPropertyStringFactory create a string for the inspector
    /// </summary>
    public class ARInspectorItemPropertyStringFactory : IInspectorItemPropertyStringFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel propertyItemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorStringAsset")) as GameObject;
            var arInspectorStringConfigHelper = item.GetComponent<ARInspectorStringItemConfigHelper>();
            
            // The helper's Text receives the label, not the property value; the value reaches the
            // control only through the string connection set next.
            arInspectorStringConfigHelper.Text = inspectorItemFactoryDto.ItemLabel;
            arInspectorStringConfigHelper.UiConnection = new PropertyViewModelConnection<string>(
                propertyItemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }
    }
}
