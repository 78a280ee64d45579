/*
 * Creates an inspector slider with a visibility switch by cloning the visible slider prefab and
 * binding its config helper through a VisibleSliderItemViewModelConnection. That connection takes
 * the value property, the DTO's bounds and a separate VisibleProperty name from the DTO.
 */
using UnityEngine;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;
using InspectorItemFactoryDto = Talneto.LanraTix.Platform.Unity.UIControl.UiSliderItemFactoryDto;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// The ARInspectorItemVisibleSliderFactory create a slider for the inspector
    /// </summary>
    public class ARInspectorItemVisibleSliderFactory : IInspectorItemVisibleSliderFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, InspectorItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(Resources.Load("Prefabs\\UIControls\\ARInspectorVisibleSliderAsset")) as GameObject;
            var arInspectorVisibleSliderConfigHelper = 
                item.GetComponent<ARInspectorVisibleSliderConfigHelper>();
            // The bounds are passed as given in the DTO, and VisibleProperty names a second
            // property of the same view model that the connection works with alongside the value
            // property.
            arInspectorVisibleSliderConfigHelper.UiConnection = new VisibleSliderItemViewModelConnection(
                itemViewModel, inspectorItemFactoryDto.ItemLabel,
                inspectorItemFactoryDto.Property, inspectorItemFactoryDto.MinValue,
                inspectorItemFactoryDto.MaxValue, 
                inspectorItemFactoryDto.VisibleProperty);
            return item;
        }
    }
}
