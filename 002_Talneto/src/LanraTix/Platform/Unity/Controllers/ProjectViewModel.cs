/*
 * Keeps a list of view models in step with a project's item collection, and maps items, ids,
 * descriptors and scene objects back to those view models. The constructor subscribes to the
 * project's refreshed, added, removed and cleared events. Each handler passes its work to the
 * Unity main thread, where view models are created through the factory service, refreshed, or
 * removed and disposed. Lookups by item or id also walk each stored model's GetChildren tree,
 * depth first. Listeners follow the changes through the added, removing, removed, changed and
 * Synched events. Dispose detaches the project handlers, clears and disposes the stored view
 * models, then disposes the project itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;
// ReSharper disable InconsistentNaming

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
	/// <summary>
	/// Carries the view model that an added, removing, removed or changed notification is about.
	/// </summary>
	public class ViewModelSynchEventArgs : EventArgs
	{
		public ViewModelSynchEventArgs([NotNull] IItemViewModel itemViewModel)
		{
			ItemViewModel = itemViewModel;
		}

		[NotNull]
		public IItemViewModel ItemViewModel { get; }
	}
	
	[Serializable]
	public class ProjectViewModel : ItemViewModel<IProject>, IProjectViewModel
	{
		/// <summary>
		/// Set once the project handlers are detached, so a second Dispose(true) does not
		/// unsubscribe again.
		/// </summary>
		private bool m_disposed;
		[NotNull]
		private readonly IItemViewModelFactoryService m_itemViewModelFactoryService;
		
		public event EventHandler Synched;

		public event EventHandler<ViewModelSynchEventArgs> ViewModelAdded;
		public event EventHandler<ViewModelSynchEventArgs> ViewModelRemoving;
		public event EventHandler<ViewModelSynchEventArgs> ViewModelRemoved;
		public event EventHandler<ViewModelSynchEventArgs> ViewModelChanged;
		[NotNull]
		private readonly List<IItemViewModel> m_itemViewModels = new List<IItemViewModel>();

		public IEnumerable<IItemViewModel> ItemViewModels => m_itemViewModels;

		[NotNull]
		public IAdminViewModelContainer AdminViewModelContainer { get; }

		public ProjectViewModel([NotNull] IProject project, 
			[NotNull] IItemViewModelFactoryService itemViewModelFactoryService,
			IAdminViewModelContainer adminViewModelContainer,
			[NotNull] IScalingService scalingService,
			[NotNull] IDisplayService displayService, 
			[NotNull] IProjectService projectService,
			[NotNull] IUnitSystemService unitSystemService,
			[NotNull] DefaultVisibilitySettings visiblity, 
			[NotNull] IColorSetService colorSetService,
			[NotNull] IUnityThreadHelperService threadHelper,
			[NotNull] ICommandBusWithSync commandBusWithSync) 
			: base(project, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
		{
			m_itemViewModelFactoryService = itemViewModelFactoryService;
			AdminViewModelContainer = adminViewModelContainer;

			// Each subscription is undone in Dispose. Without that, the project would keep this
			// view model alive and keep calling into it after disposal.
			Item.ItemsRefreshed += ProjectOnItemsRefreshed;
			Item.ItemsAdded += ProjectOnItemsAdded;
			Item.ItemsRemoved += ProjectOnItemsRemoved;
			Item.ItemsCleared += ProjectOnItemsCleared;
		}

		private void ProjectOnItemsCleared(object sender, ItemCollectionChangedEventArgs e)
		{
			// The event's item list is not used: every stored view model is removed.
			Singleton<UnityThreadHelperService>.Instance.EnsureMainThread(ClearItemViewModels);
		}

		private void ProjectOnItemsRemoved(object sender, ItemCollectionChangedEventArgs e)
		{
			Singleton<UnityThreadHelperService>.Instance.EnsureMainThread(() =>
			{
				foreach (var itemsItem in e.Items)
				{
					// Items that have no view model fall through RemoveViewModel's null check and
					// are ignored.
					RemoveViewModel(itemsItem);
				}
			});
		}

		private async void ProjectOnItemsAdded(object sender, ItemCollectionChangedEventArgs e)
		{
			Singleton<UnityThreadHelperService>.Instance.EnsureMainThread(async () =>
			{
				if (e.Items == null)
				{
					return;
				}

				foreach (var itemsItem in e.Items)
				{
					// This is an exact type match, so subclasses of Area are not passed on. Area
					// items reach the scaling service before the duplicate check, so an Area that
					// is already shown still updates scaling.
					if (itemsItem.GetType() == typeof(Area))
					{
						SetAreas(new List<IItem>() { itemsItem });
					}
					
					// A duplicate skips only this item; later items still get their view models.
					if (GetViewModel(itemsItem) != null)
					{
						Debug.LogWarning("ViewModel already exists for Item: " + itemsItem.Name);
						continue;
					}

					// A null from the factory throws here and ends the loop. Later items then get
					// no view model, and Synched is not raised.
					CreateViewModel(itemsItem);
				}

				// Raised once per batch after all items, even when every item was a duplicate. It
				// is not raised when Items is null.
				OnSynched(EventArgs.Empty);
			});
		}

		private void ProjectOnItemsRefreshed(object sender, ItemCollectionChangedEventArgs e)
		{
			// Only items that already have a view model are refreshed; unknown items are skipped,
			// not created.
			Singleton<UnityThreadHelperService>.Instance.EnsureMainThread(() => RefreshViewModels(e.Items));
		}

		[CanBeNull]
		public static IItem GetItem([NotNull] GameObject gameObject)
		{
			// Looks on the object itself, then one level up only. A grandchild without its own
			// connection gives null.
			var connection = gameObject.GetComponent<IViewModelConnection>();
			// Workaround for collider objects (or others children of the Item) that have no ViewModelConnection but
			// are still management by the ProjectViewModel:
			if (connection == null && gameObject.transform.parent != null)
			{
				connection = gameObject.transform.parent.GetComponent<IViewModelConnection>();
			}
			if (connection == null)
			{
				return null;
			}

			// Also returns null when the connection's view model is not an IItemViewModel.
			var viewModel = connection.ViewModel as IItemViewModel;
			return viewModel?.Item;
		}

		private void RefreshViewModels(IEnumerable<IItem> items)
		{
			foreach (var item in items)
			{
				var itemViewModel = GetViewModel(item);
				if (itemViewModel != null)
				{
					itemViewModel.Refresh();
					OnViewModelChanged(new ViewModelSynchEventArgs(itemViewModel));
				}
			}
		}

		public bool IsViewModelVisibleInProject(IItemViewModel viewModel)
		{
			// If the model's own ActiveSelf is false, the result is false. Otherwise the matching
			// admin view model's ActiveSelf decides, and a missing container or admin counts as
			// visible.
			if (!viewModel.ActiveSelf)
			{
				return false;
			}
			var isVisibleInProject = AdminViewModelContainer?.GetAdmin<IItemViewModel>(viewModel)?.ActiveSelf;
			return isVisibleInProject ?? true;
		}
		
		public IItemViewModel GetViewModel([NotNull] IItem item)
		{
			// The search is depth first over each stored model and its children. `==` on the
			// interface compares references, so a distinct but equal item object does not match.
			foreach (var itemViewModel in ItemViewModels)
			{
				var itemViewModelFound = FindRecursive(itemViewModel, item);
				if (itemViewModelFound != null)
				{
					return itemViewModelFound;
				}
			}

			return null;
		}
		
		public IItemViewModel FindItemViewModel(ItemDescriptor itemDescriptor)
		{
			// Tries three things in order: an id match among stored models, then a depth-first id
			// search through their children, then a match on name plus runtime type name. For
			// example, a descriptor whose id matches nothing, with Name "A" and Type "Area",
			// returns the stored Area model named "A".
			var itemViewModel =
				ItemViewModels.FirstOrDefault(x => x.Item.ItemId == (ItemId)itemDescriptor.ItemId);
			if (itemViewModel == null)
			{
				var vm = GetViewModel(itemDescriptor.ItemId);
				if (vm != null)
				{
					return vm;
				}
			}

			// Reached only when neither id search found a model.
			if (itemViewModel == null)
			{
				var itemViewModels = 
					ItemViewModels.Where(x => x.Name == itemDescriptor.Name && x.Item.GetType().Name == itemDescriptor.Type)
									.ToArray();
				if (itemViewModels.Length > 1)
				{
					// When several models match name and type, the first in list order is still
					// returned.
					Debug.LogWarning("Found more than one viewmodel!");
				}
				
				return itemViewModels.FirstOrDefault();
			}
			
			return itemViewModel;
		}

		public IItemViewModel GetViewModel([NotNull] string guid)
		{
			foreach (var itemViewModel in ItemViewModels)
			{
				var itemViewModelFound = FindRecursive(itemViewModel, guid);
				if (itemViewModelFound != null)
				{
					return itemViewModelFound;
				}
			}

			return null;
		}

		public IItemViewModel FindRecursive([NotNull] IItemViewModel itemViewModel, [NotNull] string guid)
		{
			// Same depth-first order as the IItem overload, but the match is by ItemId converted
			// from the guid string.
			if (itemViewModel.Item.ItemId == (ItemId)guid)
			{
				return itemViewModel;
			}

			foreach (var childViewModel in itemViewModel.GetChildren())
			{
				var childItemViewModel = FindRecursive(childViewModel, guid);
				if (childItemViewModel != null)
				{
					return childItemViewModel;
				}
			}

			return null;
		}

		public IItemViewModel FindRecursive([NotNull] IItemViewModel itemViewModel, [NotNull] IItem item)
		{
			if (itemViewModel.Item == item)
			{
				return itemViewModel;
			}

			foreach (var childViewModel in itemViewModel.GetChildren())
			{
				var childItemViewModel = FindRecursive(childViewModel, item);
				if (childItemViewModel != null)
				{
					return childItemViewModel;
				}
			}

			return null;
		}

		public IEnumerable<T> GetItemViewModels<T>([NotNull] Func<T, bool> predicate)
			where T : IItemViewModel
		{
			// Filters the stored list only; nested child view models are not searched.
			return ItemViewModels.OfType<T>().Where(predicate);
		}

		private void RemoveViewModel(IItem item)
		{
			RemoveViewModel(GetViewModel(item));
		}
		
		private void ClearItemViewModels()
		{
			// Removing is raised for every model while the list still holds them all. Disposal
			// waits until the list is emptied. No ViewModelRemoved is raised here, unlike a single
			// removal.
			var removedViewModels = new List<IItemViewModel>();

			foreach (var itemViewModel in ItemViewModels)
			{
				DebugTools.Log("Removing ViewModel: " + itemViewModel.Name);
				OnViewModelRemoving(new ViewModelSynchEventArgs(itemViewModel));
				removedViewModels.Add(itemViewModel);
			}
			
			m_itemViewModels.Clear();

			foreach (var ivm in removedViewModels)
			{
				ivm.Dispose();
			}
		}

		private void RemoveViewModel(IItemViewModel viewModel)
		{
			if (viewModel == null)
			{
				return;
			}
			
			DebugTools.Log("Removing ViewModel: " + viewModel.Name);
			// Removing fires while the model is still listed and undisposed. Removed fires after
			// disposal and carries the disposed model.
			OnViewModelRemoving(new ViewModelSynchEventArgs(viewModel));
			m_itemViewModels.Remove(viewModel);
			viewModel.Dispose();
			
			ViewModelRemoved?.Invoke(this, new ViewModelSynchEventArgs(viewModel));
		}

		protected virtual void OnSynched(EventArgs e)
		{
			Synched?.Invoke(this, e);
		}
		
		protected virtual void OnViewModelAdded(ViewModelSynchEventArgs e)
		{
			ViewModelAdded?.Invoke(this, e);
		}
		
		protected virtual void OnViewModelRemoving(ViewModelSynchEventArgs e)
		{
			ViewModelRemoving?.Invoke(this, e);
		}
		
		protected virtual void OnViewModelChanged(ViewModelSynchEventArgs e)
		{
			ViewModelChanged?.Invoke(this, e);
		}

		private void CreateViewModel([NotNull] IItem item)
		{
			var itemViewModel = m_itemViewModelFactoryService.Create(item);
			if (itemViewModel == null)
			{
				throw new NullReferenceException("Unable to create a ViewModel for Item '" + item.Name + "'");
			}
			
			m_itemViewModels.Add(itemViewModel);
			OnViewModelAdded(new ViewModelSynchEventArgs(itemViewModel));
		}

		private void SetAreas(List<IItem> areas)
		{
			if (areas == null) return;
			// Uses the scaling service from ServiceContainer rather than the one passed to the
			// constructor. A non-Area item becomes null through the as cast.
			var scalingService = ServiceContainer.Instance.GetService<IScalingService>();
			foreach (var area in areas)
			{
				scalingService.Set(area as Area);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The guard covers only unsubscribing. Clearing, project disposal and base disposal
			// run on every call.
			if (disposing && !m_disposed)
			{
				Item.ItemsRefreshed -= ProjectOnItemsRefreshed;
				Item.ItemsAdded -= ProjectOnItemsAdded;
				Item.ItemsRemoved -= ProjectOnItemsRemoved;
				Item.ItemsCleared -= ProjectOnItemsCleared;
				m_disposed = true;
			}

			ClearItemViewModels();
			Item.Dispose();

			base.Dispose(disposing);
		}
	}
}
