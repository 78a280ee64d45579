/*
 * Shows the DisplayRange of the current property view model as two editable text fields. Each
 * field has a reset button and a bracketed label showing the property's own minimum or maximum.
 * Awake wires the submit, click and unit-system handlers, and OnDestroy unwires the same set.
 * Submitted text is parsed, converted to SI by the unit system service and written back through
 * SetAndSyncValue, replacing only one component of the range. Initialization, a view model switch,
 * a DisplayRange change or a unit system switch each re-render both fields from the view model.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// View that draws a input fields to modifiy the DisplayRange of a PropertyViewModel
    /// - Input field - Input field
    /// </summary>
    public class InspectorColorSetDisplayRange : InspectorPropertyUI
    {
        /// <summary>
        /// These fields hold the lower and upper ends of DisplayRange as display-unit text; input
        /// is read only when the field is submitted, not on every keystroke.
        /// </summary>
        [SerializeField] private TMP_InputField m_minInputField;
        [SerializeField] private TMP_InputField m_maxInputField;
        [SerializeField] private Button m_minInputFieldReset;
        [SerializeField] private Button m_maxInputFieldReset;
        /// <summary>
        /// These labels show the property's Min and Max, not the current range, so the user sees
        /// the property's limits beside each field.
        /// </summary>
        [SerializeField] private TMP_Text m_minPropTag;
        [SerializeField] private TMP_Text m_maxPropTag;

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

            // The subscription lasts for the component's whole lifetime so the text is
            // re-formatted whenever units switch; the matching unsubscribe in OnDestroy stops the
            // service's event from keeping a reference to a destroyed component.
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
            // Hides the fields for discrete properties: the result is true only when the base
            // check passes and the property is not discrete, and a null view model or property
            // counts as not discrete.
            var discreatePropertyCondition = CurrentPropertyViewModel != null && CurrentPropertyViewModel.Property != null && CurrentPropertyViewModel.Property.IsDiscrete;
            return baseCondition && !discreatePropertyCondition;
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
                case "DisplayRange":
                    UpdateMinValue();
                    UpdateMaxValue();
                    break;
            }
        }

        private void UpdateMinValue()
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            // SetTextWithoutNotify fills the field without raising its change events;
            // PropertyRangeResolver turns the stored x value into display text.
            m_minInputField.SetTextWithoutNotify(PropertyRangeResolver.DisplayValueToDisplayString(m_unitSystemService, CurrentPropertyViewModel.Property, CurrentPropertyViewModel.DisplayRange.x));
            
            
            // The tag formats Property.Min under the property template's name, so it follows unit
            // system switches just as the field text does.
            var minTag = m_unitSystemService.ToDisplayString(CurrentPropertyViewModel.Property.Min, CurrentPropertyViewModel.Property.PropertyTemplate.Name, 1000);

            m_minPropTag.SetText("[" + minTag + "]");
        }

        private void UpdateMaxValue()
        {
            if (CurrentPropertyViewModel == null)
                return;
            
            m_maxInputField.SetTextWithoutNotify(PropertyRangeResolver.DisplayValueToDisplayString(m_unitSystemService, CurrentPropertyViewModel.Property, CurrentPropertyViewModel.DisplayRange.y));
            
            var maxTag = m_unitSystemService.ToDisplayString(CurrentPropertyViewModel.Property.Max, CurrentPropertyViewModel.Property.PropertyTemplate.Name, 1000);

            m_maxPropTag.SetText("[" + maxTag + "]");
        }

        private void OnMinValueChanged(string value)
        {
            // Empty input is ignored and the cleared field stays empty, while unparsable input
            // restores the field text from the view model.
            if (string.IsNullOrEmpty(value))
                return;
            // float.TryParse reads the text with the current culture, so which decimal separator
            // is accepted depends on the locale.
            if (!float.TryParse(value, out float min))
            {
                UpdateMinValue();
                return;
            }

            // The typed number is in display units and ToSIValue converts it before storing; the
            // upper end is copied unchanged, so typing 5 changes only x.
            var newDisplayRange = new Vector2((float)m_unitSystemService.ToSIValue(min, CurrentPropertyViewModel.Property.PropertyTemplate.Name), CurrentPropertyViewModel.DisplayRange.y);

            SetAndSyncValue("DisplayRange", newDisplayRange);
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

            var newDisplayRange = new Vector2(CurrentPropertyViewModel.DisplayRange.x, (float) m_unitSystemService.ToSIValue(max, CurrentPropertyViewModel.Property.PropertyTemplate.Name));

            SetAndSyncValue("DisplayRange", newDisplayRange);
        }

        private void OnMinResetClick()
        {
            // Reset writes the property's DisplayMin straight into x without any unit conversion
            // and keeps the current upper end.
            SetAndSyncValue("DisplayRange", new Vector2(CurrentPropertyViewModel.Property.DisplayMin, CurrentPropertyViewModel.DisplayRange.y));
        }
        
        private void OnMaxResetClick()
        {
            SetAndSyncValue("DisplayRange", new Vector2(CurrentPropertyViewModel.DisplayRange.x, CurrentPropertyViewModel.Property.DisplayMax));
        }

        /// <summary>
        /// Only the text is re-rendered on a unit switch; the stored range is not changed.
        /// </summary>
        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            UpdateMinValue();
            UpdateMaxValue();
        }
    }
}
