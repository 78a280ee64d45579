/*
 * Toggle for one log on one well bore whose state mirrors that bore's active core logs. Initialize
 * sets the label and initial state and subscribes to the bore's PropertyChanged, so any change to
 * ActiveCoreLogsString resyncs the toggle. Clicks flip the toggle and invoke the supplied action.
 * OnDestroy removes both subscriptions.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using System;
using System.ComponentModel;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.CoreTable.Scripts
{
    public class CoreTableSettingToggle : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text m_label;

        [SerializeField]
        private ToggleButtonHelper m_toggleButton;

        private Action m_clickAction;
        private WellBoreViewModel m_wellBoreViewModel;
        private LogViewModel m_log;

        public bool IsToggled => m_toggleButton.IsToggledOn;

        private void Awake()
        {
            // The button is wired in Awake, before Initialize supplies the action, so an early
            // click only flips the toggle.
            this.m_toggleButton.OnClick += this.ToggleClicked;
        }

        private void OnDestroy()
        {
            m_clickAction = null;
            this.m_toggleButton.OnClick -= this.ToggleClicked;
            // Initialize must have run before destruction, because the well bore reference is used
            // here without a check.
            m_wellBoreViewModel.PropertyChanged -= OnWellBorePropertyChanged;
        }

        public void SetToggle(bool state)
        {
            m_toggleButton.SetToggle(state);
        }

        public void Initialize(WellBoreViewModel wellBore, LogViewModel log, Action clickAction)
        {
            m_wellBoreViewModel = wellBore;
            m_log = log;
            m_label.text = log.Name;
            m_clickAction = clickAction;
            m_wellBoreViewModel.PropertyChanged += OnWellBorePropertyChanged;
            m_toggleButton.SetToggle(m_wellBoreViewModel.IsCoreLogActive((string)m_log.Item.ItemId));
        }
        private void OnWellBorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the active core logs trigger a resync; other property changes are
            // ignored.
            if (e.PropertyName == nameof(WellBoreViewModel.ActiveCoreLogsString))
            {
                m_toggleButton.SetToggle(m_wellBoreViewModel.IsCoreLogActive((string)m_log.Item.ItemId));
            }
        }

        private void ToggleClicked()
        {
            // Flips immediately. If the action then changes the bore's active logs,
            // OnWellBorePropertyChanged sets the toggle again from the model.
            SetToggle(!m_toggleButton.IsToggledOn);
            m_clickAction?.Invoke();
        }
    }
}
