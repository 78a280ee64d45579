/*
 * Mirrors a core set view model's ActiveSelf into the well core label collision service, reporting
 * the underlying item as activated or deactivated. Init resolves the service, pushes the current
 * state at once and then subscribes. OnDestroy unsubscribes again.
 */
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.WellCoreLabels
{
	public class CoreSetHelper : MonoBehaviour
	{
		private IWellCoreLabelCollisionService m_wellCoreLabelService;
		private CoreSetViewModel m_coreSetViewModel;

		public void Init(CoreSetViewModel coreSetViewModel)
		{
			m_wellCoreLabelService = ServiceContainer.Instance.GetService<IWellCoreLabelCollisionService>();
			m_coreSetViewModel = coreSetViewModel;
			// This synthetic change event tells the service the current state even if ActiveSelf
			// never changes afterwards.
			OnPropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs(nameof(CoreSetViewModel.ActiveSelf)));
			m_coreSetViewModel.PropertyChanged += OnPropertyChanged;
		}

		private void OnDestroy()
		{
			m_coreSetViewModel.PropertyChanged -= OnPropertyChanged;
		}

		private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// All other property changes are ignored.
			if (e.PropertyName == nameof(CoreSetViewModel.ActiveSelf))
			{
				if (m_coreSetViewModel.ActiveSelf)
				{
					m_wellCoreLabelService.CoreSetActivated(m_coreSetViewModel.Item);
				}
				else
				{
					m_wellCoreLabelService.CoreSetDeactivated(m_coreSetViewModel.Item);
				}
			}
		}
	}
}
