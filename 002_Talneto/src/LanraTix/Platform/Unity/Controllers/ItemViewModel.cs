using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// View model of one item. Init reconciles it with the item (name, scaled location, colour,
	/// information) and then applies the defaults; Refresh takes the item's changes again.
	/// Changes made by the user go through SetAndSyncValue, as a command that is synced to the room.
	/// </summary>
	[Serializable]
	public abstract class ItemViewModel<T> : GameObjectViewModel, IItemViewModel, IItemViewModel<T> where T : IItem
	{
		protected readonly IScalingService m_scalingService;
		protected readonly IDisplayService m_displayService;
		protected readonly IProjectService m_projectService;
		protected readonly IUnitSystemService m_unitSystemService;
		private readonly DefaultVisibilitySettings m_visibilitySettings;
		protected readonly IColorSetService m_colorSetService;
		protected readonly IUnityThreadHelperService m_threadHelper;
		protected readonly ICommandBusWithSync m_commandBusWithSync;

		[SerializeField] private bool m_transparent;
		[SerializeField] private float m_opacity = 1f;

		protected ItemViewModel(T item, IScalingService scalingService, IDisplayService displayService,
			IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
			IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
		{
			Item = item;
			m_scalingService = scalingService;
			m_displayService = displayService;
			m_projectService = projectService;
			m_unitSystemService = unitSystemService;
			m_visibilitySettings = visiblity;
			m_colorSetService = colorSetService;
			m_threadHelper = threadHelper;
			m_commandBusWithSync = commandBusWithSync;
		}

		public T Item { get; }

		IItem IItemViewModel.Item => Item;

		public bool Transparent { get => m_transparent; set => Set(ref m_transparent, value); }

		public float Opacity { get => m_opacity; set => Set(ref m_opacity, value); }

		/// <summary>The default visibilities for the kind of project that is open now.</summary>
		protected VisibilitySettings m_visibility => m_visibilitySettings.GetDefaultVisibilitySettings(m_projectService?.SelectedProject);

		/// <summary>The visibility a new or reset view model gets.</summary>
		protected virtual Visibility DefaultVisibility => new Visibility();

		public override void Init()
		{
			Reconcile();
			ResetToDefaults();
		}

		public override void ResetToDefaults()
		{
			var visibility = DefaultVisibility ?? new Visibility();
			ActiveSelf = visibility.Enabled;
			Transparent = visibility.Transparent;
			Opacity = 1f;
		}

		/// <summary>Takes the state of the item for the first time.</summary>
		protected virtual void Reconcile()
		{
			Color = Item.Color.ConvertToUnity();
			TakeItemState();
		}

		/// <summary>Takes the item's changes: name, scaled location and information.</summary>
		public virtual void Refresh() => TakeItemState();

		private void TakeItemState()
		{
			Name = Item.Name;
			// A property (a well's log) has no location of its own: it is drawn along its parent.
			if (Item is not IProperty)
				Location = m_scalingService != null ? m_scalingService.GetLocation(Item.Location) : Item.Location;
			Information = GetInformation();
			InformationItems = GetInformationItems();
		}

		/// <summary>The item's information as text, in the units of the current unit system.</summary>
		protected string GetInformation() => InformationItem.GetInformationFormatted(GetInformationItems(), m_unitSystemService);

		public override List<IInformationItem> GetInformationItems()
			=> Item?.GetInformation()?.ToList() ?? new List<IInformationItem>();

		public virtual IEnumerable<IItemViewModel> GetChildren() => Enumerable.Empty<IItemViewModel>();

		public bool TryGetViewModelConnection<TConnection>(out TConnection viewModelConnection)
			where TConnection : class, IViewModelConnection
		{
			var gameObject = m_projectService?.GameObjectLookUp?.GetGameObjectWithViewModel(this);
			var candidates = gameObject != null
				? gameObject.GetComponentsInChildren<TConnection>(true)
				: Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Include, FindObjectsSortMode.None).OfType<TConnection>();
			viewModelConnection = candidates.FirstOrDefault(c => c.ViewModel == this);
			return viewModelConnection != null;
		}

		/// <summary>Changes a property through the synced command path, like SetAndSyncValue.</summary>
		public void SetValue<K>(string propertyName, K value) => SetAndSyncValue(propertyName, value);

		public void SetAndSyncValue<K>(string propertyName, K value)
		{
			m_commandBusWithSync.DispatchAsync(new ItemPropertyCommandDto<K>
			{
				ItemDescriptor = new ItemDescriptor(Item),
				PropertyName = propertyName,
				Value = value
			});
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
