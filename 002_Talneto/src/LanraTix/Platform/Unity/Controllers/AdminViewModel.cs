using System;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// Groups the item view models of type T that match Predicate (shown as one entry, with one
	/// visibility for the group). Its default visibility comes from GetDefaultVisibility.
	/// </summary>
	[Serializable]
	public class AdminViewModel<T> : GameObjectViewModel, IAdminViewModel where T : class, IItemViewModel
	{
		protected readonly DefaultVisibilitySettings m_visibilitySettings;
		protected readonly IUnityThreadHelperService m_threadHelper;
		protected readonly IProjectService m_projectService;
		private int m_order;

		public AdminViewModel(DefaultVisibilitySettings visibilitySettings, IUnityThreadHelperService threadHelper,
			IProjectService projectService, IProjectLoadingService projectLoadingService)
		{
			m_visibilitySettings = visibilitySettings;
			m_threadHelper = threadHelper;
			m_projectService = projectService;
		}

		public int Order { get => m_order; set => Set(ref m_order, value); }

		public Guid Guid { get; set; }

		public Type ViewModelType => typeof(T);

		/// <summary>Which view models of type T belong to this group; null takes them all.</summary>
		public Func<T, bool> Predicate { get; set; }

		public Func<Visibility> GetDefaultVisibility { get; set; }

		public bool Check(IGameObjectViewModel itemViewModel)
			=> itemViewModel is T viewModel && (Predicate == null || Predicate(viewModel));

		public override void ResetToDefaults()
		{
			ActiveSelf = GetDefaultVisibility?.Invoke()?.Enabled ?? true;
		}
	}
}
