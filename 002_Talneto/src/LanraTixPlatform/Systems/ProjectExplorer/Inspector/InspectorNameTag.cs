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
            // The name property is used as the change key, so the label refreshes whenever the
            // name property change is raised.
            OnPropertyChanged(nameof(IItemViewModel.Name));
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if(propertyName == nameof(IItemViewModel.Name))
            {
                m_viewModelDisplayName.text = ViewModel.Name;
            }
        }
    }
}
