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
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// Base for a panel with a bool toggle and a slider. The slider's parent object is shown only
    /// while the toggle is on.
    /// </summary>
    public abstract class InspectorSliderWithToggleBase<T> : UIInspectorBase<T> where T : IItemViewModel
    {
        [SerializeField] protected ToggleButtonHelper m_toggleButtonHelper = null;
        [SerializeField] protected Slider m_slider = null;
        [SerializeField] protected TMP_Text m_sliderMinText = null;
        [SerializeField] protected TMP_Text m_sliderMaxText = null;

        protected abstract string TogglePropertyName { get; }
        protected abstract string SliderPropertyName { get; }
        protected virtual bool m_isDiscrete => false;

        protected override void Awake()
        {
            base.Awake();
            m_toggleButtonHelper.OnClick += OnToggleClicked;
            m_slider.onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_toggleButtonHelper.OnClick -= OnToggleClicked;
            m_slider.onValueChanged.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// The toggle is handled first, so the slider's container is shown or hidden before its
        /// value is set.
        /// </summary>
        protected override void InitializeUI()
        {
            m_slider.wholeNumbers = m_isDiscrete;
            OnPropertyChanged(TogglePropertyName);
            OnPropertyChanged(SliderPropertyName);
            m_sliderMinText.text = m_slider.minValue.ToString();
            m_sliderMaxText.text = m_slider.maxValue.ToString();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == TogglePropertyName)
            {
                m_toggleButtonHelper.SetToggle(ViewModelPropertyController.GetValue<bool>(ViewModel, TogglePropertyName));
                // This reads the helper's state just set, so the container follows the view
                // model's bool.
                m_slider.transform.parent.gameObject.SetActive(m_toggleButtonHelper.IsToggledOn);
            }
            else if (propertyName == SliderPropertyName)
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
        /// Flips the stored bool. The display then updates only through the resulting property
        /// change.
        /// </summary>
        private void OnToggleClicked()
        {
            ViewModel.SetAndSyncValue(TogglePropertyName, !ViewModelPropertyController.GetValue<bool>(ViewModel, TogglePropertyName));
        }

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
