/*
 * Creates a discrete slider with a visibility switch for a seismic volume, taking its step and
 * bounds from the volume's geometry. The view model is cast to SeismicViewModel, each step
 * component is clamped to at least 1, and the DTO's StepSize, MaxValue and MinValue are
 * overwritten for the I, J or K axis. A DiscreteVisibleSliderItemViewModelConnection built from
 * these values is then bound to the prefab's config helper.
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
	/// The ARInspectorItemVisibleSliderSeismicFactory create a slider for the inspector
	/// </summary>
	public class ARInspectorItemVisibleSliderSeismicFactory : IInspectorItemVisibleSliderSeismicFactory
	{
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, InspectorItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorDiscreteVisibleSliderAsset")) as GameObject;

            // Any view model that is not a SeismicViewModel throws InvalidCastException here.
            var seismic = (SeismicViewModel) itemViewModel;
            var volume = seismic.Item.Volume;
            var stepSize = volume.stepSize;
            for (int i = 0; i < 3; i++)
            {
                // Each of the three step components is raised to at least 1, so a zero or negative
                // step becomes 1 before it is used below.
                stepSize[i] = Mathf.Max(stepSize[i], 1);
            }

            // The step is the only value assigned before any throw, so an unsupported property
            // name raises NotSupportedException here, leaving the DTO unchanged.
            inspectorItemFactoryDto.StepSize = inspectorItemFactoryDto.Property switch
            {
                "I" => stepSize.x,
                "J" => stepSize.y,
                "K" => stepSize.z,
                _ => throw new System.NotSupportedException()
            };

            inspectorItemFactoryDto.MaxValue = inspectorItemFactoryDto.Property switch
            {
                "I" => volume.start.x + seismic.NX - 1,
                "J" => volume.start.y + seismic.NY - 1,
                "K" => volume.start.z + seismic.NZ - 1,
                _ => throw new System.NotSupportedException()
            };

            // The minimum is the start itself, so the example above spans 100 to 149.
            inspectorItemFactoryDto.MinValue = inspectorItemFactoryDto.Property switch
            {
                "I" => volume.start.x,
                "J" => volume.start.y,
                "K" => volume.start.z,
                _ => throw new System.NotSupportedException()
            };

            var discrete = item.GetComponent<ARInspectorDiscreteVisibleSliderConfigHelper>();
            // Unlike the grid factory, the step here comes from the volume rather than being fixed
            // at 1, e.g. a clamped step of 2 moves the slider two indices at a time.
            discrete.UiConnection = new DiscreteVisibleSliderItemViewModelConnection(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property,
                inspectorItemFactoryDto.MinValue, inspectorItemFactoryDto.MaxValue, 
                inspectorItemFactoryDto.StepSize, inspectorItemFactoryDto.VisibleProperty);
            return item;
        }
	}
}
