/*
 * Shows a property toggle for a selected geo model item and keeps it in step with the view model's
 * SelectedPropertyName. Clicking the toggle either clears the selection to "None" or picks a
 * property, and the attached selection panel lets the user choose any property by name. Both paths
 * write through ViewModelPropertyController, and the view model's change event then updates the
 * toggle and the panel highlight.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Systems.TimeAnimations;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelItemPropertyToggle : GeoModelItemToggle<IPropertyItemViewModel>
    {
        [SerializeField]
        private ItemSelectionPanel m_propertySelectionPanel;
        [SerializeField]
        private ExpandPanelButton m_expandPanelButton;

        /// <summary>
        /// Treats the literal "None", null and the empty string alike as no selection; OnClicked
        /// writes "None" to clear.
        /// </summary>
        public bool NoPropertySelected => ViewModel.SelectedPropertyName == "None" || string.IsNullOrEmpty(ViewModel.SelectedPropertyName);

        protected override void OnClicked()
        {
            // Stays "None" unless a branch below picks a name, so a click while a property is
            // selected clears it, e.g. "Depth" becomes "None".
            var clickedPropertyName = "None";
            
            if (NoPropertySelected)
            {
                // With no previous property, a "Depth" property wins; otherwise the panel is
                // opened and the selection stays "None" so the user picks from it.
                if (string.IsNullOrEmpty(ViewModel.PreviousProperty) && ViewModel.Properties.Any(property => property.Name == "Depth"))
                {
                    clickedPropertyName = "Depth";
                }
                else if (string.IsNullOrEmpty(ViewModel.PreviousProperty) && ViewModel.Properties.Any(property => property.Name != "Depth"))
                {
                    m_expandPanelButton.ToggleExpand();
                }
                else if (string.IsNullOrEmpty(ViewModel.PreviousProperty) && ViewModel.Properties.Count == 2)
                {
                    clickedPropertyName = ViewModel.Properties[1].Name;
                }
                else if(!string.IsNullOrEmpty(ViewModel.PreviousProperty))
                {
                    clickedPropertyName = ViewModel.PreviousProperty;
                }
            }
            
            ViewModelPropertyController.SetValue(ViewModel, nameof(ViewModel.SelectedPropertyName), clickedPropertyName);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.SelectedPropertyName))
            {
                // Runs for changes from any source, including this class's own SetValue calls, so
                // those need no separate UI update.
                SetToggle(!NoPropertySelected);
                m_propertySelectionPanel.SingleSelectedItem = GetPropertyName(ViewModel.SelectedPropertyName);
            }
        }

        private StringToPropertyTimeStepsResolver m_propertyStringHandler = new StringToPropertyTimeStepsResolver();

        protected override void OnTargetSet(Selectable selectable)
        {
            base.OnTargetSet(selectable);

            if (!isButtonSuitable)
            {
                return;
            }

            // With fewer than two properties the whole parent is hidden, and the panel is neither
            // filled nor subscribed.
            if(ViewModel.Properties.Count < 2)
            {
                m_parent.SetActive(false);
                return;
            }
            
            var propertyNames = m_propertyStringHandler.GetPropertyNames(ViewModel, true);
            
            m_propertySelectionPanel.SetItems(propertyNames);
            m_propertySelectionPanel.SingleSelectedItem = GetPropertyName(ViewModel.SelectedPropertyName);
            m_propertySelectionPanel.OnItemClicked += PropertyClicked;
            
            SetToggle(!NoPropertySelected);
        }

        private void PropertyClicked(string property)
        {
            ViewModelPropertyController.SetValue(ViewModel, nameof(ViewModel.SelectedPropertyName), property);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ViewModel != null)
            {
                m_propertySelectionPanel.OnItemClicked -= PropertyClicked;
            }
        }

        /// <summary>
        /// Maps a name with a bracketed suffix to its base name plus the number of properties
        /// sharing that base, e.g. "Porosity[1]" with properties "Porosity[1]" to "Porosity[3]"
        /// gives "Porosity[3]". The "[U]" marker alone does not count as a suffix, so "Temp[U]" is
        /// returned unchanged.
        /// </summary>
        private string GetPropertyName(string propertyName)
        {
            if (propertyName.Replace("[U]", string.Empty).Contains('['))
            {
                var newPropertyName = propertyName.Split("[")[0];
                var count = ViewModel.Properties.Where(x => x.Name.Contains(newPropertyName + "[")).Count();
                propertyName = $"{newPropertyName}[{count}]";
            }

            return propertyName;
        }
    }
}
