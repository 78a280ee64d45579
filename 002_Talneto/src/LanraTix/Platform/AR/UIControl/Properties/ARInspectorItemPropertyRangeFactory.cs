/*
 * Creates a range inspector control for a property item by cloning the range prefab from Resources
 * and looking for its MRTKModelConnectionVector2ColorSet component. When the component is present,
 * it is bound through a PropertyRangeItemViewModelConnection built from the label, the range
 * property and the color set property.
 */
using UnityEngine;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// Factory responsible for creating a ARInspectorItemPropertyRangeFactory control
    /// </summary>
    public class ARInspectorItemPropertyRangeFactory : IInspectorItemPropertyRangeFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel itemViewModel, UiItemPropertyRangeFactoryDto uiItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorPropertyRangeAsset")) as GameObject;

            var connection = item.GetComponent<MRTKModelConnectionVector2ColorSet>();
            // MRTKModelConnectionVector2ColorSet unfortunately doesn't itself describe the connection.
            if (connection == null)
            {
                // When the prefab lacks the component, the error is logged and the clone is still
                // returned unbound, so the caller gets a control with no connection instead of an
                // exception.
                Debug.LogError($"Property range inspector needs a {typeof(MRTKModelConnectionVector2ColorSet)}");
                return item;
            }

            // The color set property name travels alongside the range property, so this one
            // connection carries both.
            connection.UiConnection = new PropertyRangeItemViewModelConnection(itemViewModel,
                uiItemFactoryDto.ItemLabel, uiItemFactoryDto.Property, uiItemFactoryDto.ColorSetProperty);

            return item;
        }
    }
}
