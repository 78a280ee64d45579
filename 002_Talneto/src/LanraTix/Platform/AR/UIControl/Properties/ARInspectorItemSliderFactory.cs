/*
 * Creates an inspector slider by cloning the slider prefab from Resources and binding its config
 * helper to the item view model through a SliderItemViewModelConnection built from the label,
 * property and the DTO's bounds.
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
    /// The ARInspectorItemSliderFactory create a slider for the inspector
    /// </summary>
    public class ARInspectorItemSliderFactory : IInspectorItemSliderFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, InspectorItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorSliderAsset")) as GameObject;
            var arInspectorSliderConfigHelper = item.GetComponent<ARInspectorSliderConfigHelper>();
            // MinValue and MaxValue come unchanged from the DTO; this factory neither computes nor
            // checks them, so the caller must supply a sensible range.
            arInspectorSliderConfigHelper.UiConnection = new SliderItemViewModelConnection(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property, 
                inspectorItemFactoryDto.MinValue, inspectorItemFactoryDto.MaxValue);
            return item;
        }
    }
}
