/*
 * Edits the FilterRange of the current property view model through two submit-only text fields
 * with reset buttons, and requests a filter update after each change. Values are shown through
 * PropertyRangeResolver and parsed, converted to SI and written through SetAndSyncValue in the
 * same steps as the DisplayRange fields. After a submit or reset writes the new range,
 * UpdateFilter dispatches an ItemPropertyUpdateFilterCommandDto for the view model's item, but
 * only while the property's PropertyFilter flag is set. Visibility can additionally be limited to
 * a configured list of view model type names.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Geology.Unity.EditorTools;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// View that draws a input fields to modifiy the FilterRange of a PropertyViewModel
    /// - Input field - Input field
    /// </summary>
    public class InspectorColorSetFilterRange : InspectorPropertyUI
    {
        [SerializeField] private TMP_InputField m_minInputField;
        [SerializeField] private TMP_InputField m_maxInputField;
        [SerializeField] private Button m_minInputFieldReset;
        [SerializeField] private Button m_maxInputFieldReset;
        
        /// <summary>
        /// When this flag is set, the control is shown only for view models whose runtime type full
        /// name appears in m_limitedViewModelNames; ShowIf hides that list in the Unity inspector
        /// while the flag is off.
        /// </summary>
        [SerializeField] private bool m_limitViewModels;
        [ShowIf(nameof(m_limitViewModels))]
        [StringInList(typeof(PropertyDrawerViewModelHelper), nameof(PropertyDrawerViewModelHelper.AdminViewModelNames))]
        [SerializeField] private string[] m_limitedViewModelNames;

        private IUnitSystemService m_unitSystemService;

        /// <summary>
        /// Method Injection - Called by Zenject
        /// </summary>
        /// <param name="unitSystemService"></param>
        [Inject]
        private void Construct(IUnitSystemService unitSystemService)
        {
            m_unitSystemService = unitSystemService;
        }

        protected override void Awake()
        {
            base.Awake();
            
            m_minInputField.onSubmit.AddListener(OnMinValueChanged);
            m_maxInputField.onSubmit.AddListener(OnMaxValueChanged);
            
            m_minInputFieldReset.onClick.AddListener(OnMinResetClick);
            m_maxInputFieldReset.onClick.AddListener(OnMaxResetClick);

            m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_minInputField.onSubmit.RemoveListener(OnMinValueChanged);
            m_maxInputField.onSubmit.RemoveListener(OnMaxValueChanged);
            
            m_minInputFieldReset.onClick.RemoveListener(OnMinResetClick);
            m_maxInputFieldReset.onClick.RemoveListener(OnMaxResetClick);

            m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
        }

        protected override void InitializeUI()
        {
            base.InitializeUI();
            UpdateMinValue();
            UpdateMaxValue();
        }

        protected override bool IsConditionFullfilled()
        {
            var baseCondition = base.IsConditionFullfilled();
            var discreatePropertyCondition = CurrentPropertyViewModel != null && CurrentPropertyViewModel.Property != null && CurrentPropertyViewModel.Property.IsDiscrete;
            // With the flag off this is always true; with it on, ViewModel's runtime type full
            // name must match an entry exactly, so a name without its namespace would not match.
            var limitCondition = !m_limitViewModels || (m_limitViewModels && m_limitedViewModelNames.Contains(ViewModel.GetType().FullName));
            return baseCondition && !discreatePropertyCondition && limitCondition;
        }

        protected override void OnPropertyViewModelChanged()
        {
            base.OnPropertyViewModelChanged();
            UpdateMinValue();
            UpdateMaxValue();
        }

        protected override void OnPropertyViewModelPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "FilterRange":
                    UpdateMinValue();
                    UpdateMaxValue();
                    break;
            }
        }

        private void UpdateMinValue()
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            // Only the field text is refreshed; this control has no min or max tags.
            m_minInputField.SetTextWithoutNotify(PropertyRangeResolver.DisplayValueToDisplayString(m_unitSystemService, CurrentPropertyViewModel.Property, CurrentPropertyViewModel.FilterRange.x));
        }
        
        private void UpdateMaxValue()
        {
            if (CurrentPropertyViewModel == null)
                return;

            m_maxInputField.SetTextWithoutNotify(PropertyRangeResolver.DisplayValueToDisplayString(m_unitSystemService, CurrentPropertyViewModel.Property, CurrentPropertyViewModel.FilterRange.y));
        }

        private void OnMinValueChanged(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            // Unparsable text is replaced with the stored value, and no filter command is sent.
            if (!float.TryParse(value, out float min))
            {
                UpdateMinValue();
                return;
            }

            // The typed number is converted from display units to SI, and the upper end is kept.
            var newFilterRange = new Vector2((float)m_unitSystemService.ToSIValue(min, CurrentPropertyViewModel.Property.PropertyTemplate.Name), CurrentPropertyViewModel.FilterRange.y);

            SetAndSyncValue("FilterRange", newFilterRange);
            
            // This runs after SetAndSyncValue has received the new range; empty or unparsable
            // input returns earlier and sends no filter command.
            UpdateFilter();
        }
        
        private void OnMaxValueChanged(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            if (!float.TryParse(value, out float max))
            {
                UpdateMaxValue();
                return;
            }

            var newFilterRange = new Vector2(CurrentPropertyViewModel.FilterRange.x, (float)m_unitSystemService.ToSIValue(max, CurrentPropertyViewModel.Property.PropertyTemplate.Name));

            SetAndSyncValue("FilterRange", newFilterRange);
            
            UpdateFilter();
        }
        
        private void OnMinResetClick()
        {
            // Reset uses the property's DisplayMin, the same bound the display range reset uses,
            // and applies it without unit conversion.
            SetAndSyncValue("FilterRange", new Vector2(CurrentPropertyViewModel.Property.DisplayMin, CurrentPropertyViewModel.FilterRange.y));
            
            UpdateFilter();
        }
        
        private void OnMaxResetClick()
        {
            SetAndSyncValue("FilterRange", new Vector2(CurrentPropertyViewModel.FilterRange.x, CurrentPropertyViewModel.Property.DisplayMax));
            
            UpdateFilter();
        }

        /// <summary>
        /// A unit switch only re-renders the text; the stored range is not changed.
        /// </summary>
        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            UpdateMinValue();
            UpdateMaxValue();
        }

        private void UpdateFilter()
        {
            if (ViewModel != null)
            {
                // A command is dispatched only when a view model is present and the property's
                // filter is switched on; otherwise the range is stored and no filter update is
                // requested.
                if (CurrentPropertyViewModel.PropertyFilter)
                {
                    var command = new ItemPropertyUpdateFilterCommandDto
                    {
                        ItemDescriptor = new ItemDescriptor(ViewModel.Item)
                    };
                    
                    // DispatchAsync is not awaited, so this method returns without waiting for the
                    // command.
                    m_commandBusWithSync.DispatchAsync(command);
                }
            }
        }
    }
}
