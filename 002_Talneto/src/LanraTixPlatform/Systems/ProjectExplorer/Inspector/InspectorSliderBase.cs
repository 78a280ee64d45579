using Zenject;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Geometry.Entities;
using Talneto.LanraTix.Platform.Core.DebugTools;
using Talneto.LanraTix.Platform.Core.Core.Config;
using UnityEngine.Assertions;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Services;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// Base for a panel that binds one slider to a single view model property. When m_isDiscrete is
    /// true, values are whole numbers and are stored as int.
    /// </summary>
    public abstract class InspectorSliderBase<T> : UIInspectorBase<T> where T : IItemViewModel
    {
        [SerializeField] protected Slider m_slider = null;
        [SerializeField] protected TMP_Text m_sliderMinText = null;
        [SerializeField] protected TMP_Text m_sliderMaxText = null;

        protected abstract string SliderPropertyName { get; }
        protected virtual bool m_isDiscrete => false;

        protected override void Awake()
        {
            base.Awake();
            m_slider.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_slider.onValueChanged.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// wholeNumbers is set before the first value is pushed so a discrete value is not shown as
        /// a fraction. The min and max labels show the slider's own limits, not limits from the
        /// view model.
        /// </summary>
        protected override void InitializeUI()
        {
            m_slider.wholeNumbers = m_isDiscrete;
            OnPropertyChanged(SliderPropertyName);
            m_sliderMinText.text = m_slider.minValue.ToString();
            m_sliderMaxText.text = m_slider.maxValue.ToString();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == SliderPropertyName)
            {
                if (m_isDiscrete)
                {
                    var int_val = ViewModelPropertyController.GetValue<int>(ViewModel, SliderPropertyName);
                    m_slider.SetValueWithoutNotify(int_val);
                }
                else
                {
                    m_slider.SetValueWithoutNotify(ViewModelPropertyController.GetValue<float>(ViewModel, SliderPropertyName));
                }
            }
        }

        /// <summary>
        /// The cast to int truncates, though wholeNumbers should already give whole values.
        /// </summary>
        private void OnValueChanged(float value)
        {
            if(m_isDiscrete)
            {
                ViewModel.SetAndSyncValue(SliderPropertyName, (int)value);
            } else
            {
                ViewModel.SetAndSyncValue(SliderPropertyName, value);
            }
        }
    }
}
