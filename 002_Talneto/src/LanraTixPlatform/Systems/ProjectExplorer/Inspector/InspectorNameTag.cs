using Talneto.LanraTix.Platform.Unity.Controllers;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector
{
    /// <summary>
    /// Shows the item view model's name.
    /// </summary>
    public class InspectorNameTag : UIInspectorBase<IItemViewModel>
    {
        [SerializeField] private TMP_Text m_viewModelDisplayName = null;

        protected override void InitializeUI()
        {
            // The name value itself is used as the change key, so the label only refreshes when a
            // raised property name equals the current name.
            OnPropertyChanged(ViewModel.Name);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if(propertyName == ViewModel.Name)
            {
                m_viewModelDisplayName.text = ViewModel.Name;
            }
        }
    }
}
