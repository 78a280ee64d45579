/*
 * Creates an inspector toggle for a boolean property by cloning the toggle prefab from Resources
 * and binding its ARModelConnectionBool component to the property view model through a bool-typed
 * connection built from the item label and property name.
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
    /// The ARInspectorItemPropertyBoolFactory create a Bool for the inspector
    /// </summary>
    public class ARInspectorItemPropertyBoolFactory : IInspectorItemPropertyBoolFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel itemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorToggleAsset")) as GameObject;

            // Unlike the label factories, no text is written onto the control directly; the item
            // label reaches it only through the connection object set on the next line.
            var connection = item.GetComponent<ARModelConnectionBool>();
            connection.UiConnection = new PropertyViewModelConnection<bool>(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }
    }
}
