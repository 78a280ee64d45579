/*
 * Creates a discrete slider with a visibility switch for a 3D grid, deriving the slider bounds
 * from the grid and the property name. The view model is cast to Grid3DViewModel, the DTO's
 * MaxValue and MinValue are overwritten from the grid's sizes, and a
 * DiscreteVisibleSliderItemViewModelConnection with a step of 1 is then bound to the prefab's
 * config helper. The DTO passed in is changed in place.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;
using InspectorItemFactoryDto = Talneto.LanraTix.Platform.Unity.UIControl.UiDiscreteSliderItemFactoryDto;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
	/// The ARInspectorItemVisibleSliderGridFactory create a slider for the inspector
	/// </summary>
	public class ARInspectorItemVisibleSliderGridFactory : IInspectorItemVisibleSliderGridFactory
	{
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, InspectorItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorDiscreteVisibleSliderAsset")) as GameObject;

            // Any view model that is not a Grid3DViewModel throws InvalidCastException here.
            var grid = (Grid3DViewModel) itemViewModel;

            // Index properties end at the cell count minus one, e.g. NI = 50 gives a maximum of
            // 49; IFence, JFence and VerticalUpscaling use a fixed maximum of 10; any other
            // property name throws NotSupportedException before the DTO is changed.
            inspectorItemFactoryDto.MaxValue = inspectorItemFactoryDto.Property switch
            {
                "I" => grid.Item.NI - 1,
                "J" => grid.Item.NJ - 1,
                "K" => grid.Item.NK - 1,
                "IFence" => 10,
                "JFence" => 10,
                "VerticalUpscaling" => 10,
                _ => throw new System.NotSupportedException()
            };
            inspectorItemFactoryDto.MinValue = inspectorItemFactoryDto.Property == "VerticalUpscaling" ? 1 : 0;
            var arInspectorDiscreteVisibleSliderConfigHelper =
                item.GetComponent<ARInspectorDiscreteVisibleSliderConfigHelper>();
            // The step is fixed at 1, so the slider only stops on whole values.
            arInspectorDiscreteVisibleSliderConfigHelper.UiConnection = new DiscreteVisibleSliderItemViewModelConnection(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property,
                inspectorItemFactoryDto.MinValue, inspectorItemFactoryDto.MaxValue, stepSize: 1,
                inspectorItemFactoryDto.VisibleProperty);
            return item;
        }
	}
}
