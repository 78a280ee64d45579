namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
    using Talneto.LanraTixPlatform.Geology.Unity.EditorTools;
    using System;
    using UnityEngine;

    /// <inheritdoc />
    public class SeismicValueWithToggle : ItemViewModelSliderWithToggle<SeismicViewModel>
    {
        /// <summary>
        /// The property name of the toggle value of the Seismic class
        /// </summary>
        [SerializeField]
        [StringInList(typeof(PropertyDrawerViewModelHelper<bool, SeismicViewModel>), "ClassPropertyNames")]
        protected string m_togglePropertyName;

        /// <summary>
        /// The property name of the slider value of the Seismic class
        /// </summary>
        [SerializeField]
        [StringInList(typeof(PropertyDrawerViewModelHelper<int, SeismicViewModel>), "ClassPropertyNames")]
        protected string m_sliderPropertyName;

        /// <inheritdoc />
        protected override bool m_isDiscrete => true;

        /// <inheritdoc />
        protected override void InitializeUI()
        {
            // The base runs first, so the limits and labels set below are the last values written
            // in this method.
            base.InitializeUI();

            // The slider property name selects the axis: "I" is axis 0, "J" is axis 1 and "K" is
            // axis 2. Any other name throws here, so the serialized name must be one of these
            // three.
            m_slider.minValue = m_sliderPropertyName switch
            {
                "I" => ViewModel.MinValue(axis: 0),
                "J" => ViewModel.MinValue(axis: 1),
                "K" => ViewModel.MinValue(axis: 2),
                _ => throw new NotSupportedException(),
            };

            m_slider.maxValue = m_sliderPropertyName switch
            {
                "I" => ViewModel.MaxValue(axis: 0),
                "J" => ViewModel.MaxValue(axis: 1),
                "K" => ViewModel.MaxValue(axis: 2),
                _ => throw new NotSupportedException(),
            };

            // The labels are filled only after both limits are set, so they show the bounds of the
            // axis that was just chosen.
            this.m_sliderMinText.text = this.m_slider.minValue.ToString();
            this.m_sliderMaxText.text = this.m_slider.maxValue.ToString();
            // The base set the value while the slider still had its former limits; set it again within the axis's limits.
            OnPropertyChanged(SliderPropertyName);
        }

        /// <inheritdoc />
        protected override string TogglePropertyName => m_togglePropertyName;

        /// <inheritdoc />
        protected override string SliderPropertyName => m_sliderPropertyName;
    }
}
