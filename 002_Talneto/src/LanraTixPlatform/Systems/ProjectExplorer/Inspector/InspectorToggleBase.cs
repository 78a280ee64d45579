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
    /// Base for a panel that binds a toggle button to a bool view model property named by
    /// PropertyName.
    /// </summary>
    public abstract class InspectorToggleBase<T> : UIInspectorBase<T> where T : IItemViewModel
    {
        [SerializeField] protected ToggleButtonHelper m_toggleButtonHelper = null;

        protected abstract string PropertyName { get; }

        protected override void Awake()
        {
            base.Awake();
            m_toggleButtonHelper.OnClick += OnToggleClicked;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_toggleButtonHelper.OnClick -= OnToggleClicked;
        }

        protected override void InitializeUI()
        {
            m_toggleButtonHelper.SetToggle(ViewModelPropertyController.GetValue<bool>(ViewModel, PropertyName));
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == PropertyName)
            {
                m_toggleButtonHelper.SetToggle(ViewModelPropertyController.GetValue<bool>(ViewModel, PropertyName));
            }
        }

        /// <summary>
        /// Virtual so subclasses can store something other than a bool. The toggle display changes
        /// only when the property change comes back.
        /// </summary>
        protected virtual void OnToggleClicked()
        {
            ViewModel.SetAndSyncValue(PropertyName, !ViewModelPropertyController.GetValue<bool>(ViewModel, PropertyName));
        }
    }
}
