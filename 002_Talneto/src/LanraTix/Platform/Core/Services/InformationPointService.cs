/*
 * Creates, tracks, names and removes information points for the project held by the project
 * service. Creation goes through a dispatched command carrying a fresh id and the owner's id;
 * SpawnInformationPoint then adds the item to the project with its owner as parent. The project
 * service's events keep AllInfoViewModels in step with the project's view models. When a point's
 * GameObject appears, a point placed on a model is moved into its parent's space before listeners
 * hear of it. Lookups by owner id go through the project view model and the GameObject lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Platform.Core.Services
{
    /// <summary>
    /// Information points of the open project: created by a synced command, held as items of the
    /// project under their owner item, and tracked as view models grouped by owner.
    /// </summary>
    public class InformationPointService : IInformationPointService
    {
        /// <summary>
        /// Category written onto every point this service spawns.
        /// </summary>
        private const string k_userGenerated = "UserGenerated";

        private readonly IProjectService m_projectService;
        private readonly ICommandBusWithSync m_commandBus;

        public InformationPointService(IProjectService projectService, ICommandBusWithSync commandBus)
        {
            m_projectService = projectService;
            m_commandBus = commandBus;
            m_projectService.ViewModelAdded += OnViewModelAdded;
            m_projectService.ViewModelRemoving += OnViewModelRemoving;
            m_projectService.GameObjectAdded += OnGameObjectAdded;
        }

        public event Action<InformationPointViewModel> OnViewModelGameObjectAdded;
        public event Action<InformationPointViewModel> OnInfoPointViewModelAdded;

        /// <summary>
        /// Filled and emptied only by OnViewModelAdded and OnViewModelRemoving; it is kept in the
        /// order points were added.
        /// </summary>
        public List<InformationPointViewModel> AllInfoViewModels { get; } = new List<InformationPointViewModel>();

        /// <summary>
        /// Builds a new dictionary on every access. Points with a null or empty owner id are left
        /// out, and each group is copied into its own list.
        /// </summary>
        public Dictionary<ItemId, IEnumerable<InformationPointViewModel>> AllSceneInfoPoints
            => AllInfoViewModels.Where(x => !string.IsNullOrEmpty(x.OwnerItemId))
                .GroupBy(x => x.OwnerItemId)
                .ToDictionary(g => (ItemId)g.Key, g => (IEnumerable<InformationPointViewModel>)g.ToList());

        /// <summary>
        /// Null while no project view model is open; every method that uses it then does nothing.
        /// </summary>
        private IProject Project => m_projectService.ProjectViewModel?.Item;

        /// <summary>The item view model of the nearest object up the hierarchy that shows one; else null.</summary>
        public static IItemViewModel GetViewModelFromTransform(Transform transform)
        {
            // Starts at the given transform itself and walks up the parents. The first component
            // whose view model is an IItemViewModel wins, even when an ancestor further up has one
            // too.
            for (var current = transform; current != null; current = current.parent)
            {
                if (current.TryGetComponent(out IViewModelConnection connection) && connection.ViewModel is IItemViewModel viewModel)
                {
                    return viewModel;
                }
            }
            return null;
        }

        public IItemViewModel GetViewModelById(string ownerItemId)
            => string.IsNullOrEmpty(ownerItemId) ? null : m_projectService.ProjectViewModel?.GetViewModel(ownerItemId);

        /// <summary>Waits up to ten seconds for the owner's GameObject to be created.</summary>
        public async Task<GameObject> GetGameObjectById(string ownerItemId)
        {
            // 100 tries spaced 100 ms apart make up the wait. The view model is looked up again on
            // every try, because it may not exist yet on the first ones, and null comes back when
            // the time runs out.
            for (int i = 0; i < 100; i++)
            {
                var viewModel = GetViewModelById(ownerItemId);
                var gameObject = viewModel != null ? m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(viewModel) : null;
                if (gameObject != null)
                {
                    return gameObject;
                }
                await Task.Delay(100);
            }
            return null;
        }

        /// <summary>The owner's name and the point's number among the owner's points.</summary>
        public string GetName(InformationPointViewModel viewModel)
        {
            // The siblings include the point itself, and its number is its 1-based place in the
            // order of addition. For example, the third point added to an owner named Well A is
            // called Well A 3.
            var siblings = AllInfoViewModels.Where(x => x.OwnerItemId == viewModel.OwnerItemId).ToList();
            // Falls back from the owner view model's name to the item's TargetName, which
            // SpawnInformationPoint sets to the owner id, and then to a fixed label.
            var ownerName = GetViewModelById(viewModel.OwnerItemId)?.Name ?? viewModel.Item.TargetName ?? "Info point";
            return $"{ownerName} {siblings.IndexOf(viewModel) + 1}";
        }

        public void CreateInfoPointCustomId(ItemId id, Vector3 worldPos, float md)
            => DispatchCreate(id, worldPos, md);

        public void CreateInformationPoint(IItemViewModel viewModel, Vector3 worldPos)
        {
            if (viewModel?.Item == null)
            {
                return;
            }

            var owner = m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(viewModel);
            // With an owner GameObject the position is turned into the owner's local space;
            // without one the world position is stored as it is. An md of 0 marks a point placed
            // on a model, which OnGameObjectAdded relies on.
            DispatchCreate(viewModel.Item.ItemId, owner != null ? owner.transform.InverseTransformPoint(worldPos) : worldPos, 0f);
        }

        private void DispatchCreate(ItemId ownerId, Vector3 localPosition, float md)
        {
            // The fresh id is also used as the point's Name.
            var id = ItemId.NewItemId();
            // The returned task is not awaited, so this method returns before the command has been
            // handled.
            m_commandBus.DispatchAsync(new InformationPointCreateCommandDto
            {
                IsUserGenerated = true,
                ItemId = id,
                Name = id,
                OwnerItemId = ownerId,
                LocalPosition = localPosition,
                Md = md
            });
        }

        /// <summary>Adds the point to the project; its view model and GameObject follow from there.</summary>
        public void SpawnInformationPoint(string itemId, string ownerItemId, Vector3 localPosition, float md)
        {
            var project = Project;
            // An id that is already in the project is ignored, so a repeated call with the same id
            // adds nothing.
            if (project == null || project.FindById(itemId) != null)
            {
                return;
            }

            project.Add(new InformationPoint(itemId)
            {
                MD = md,
                Location = localPosition,
                Category = k_userGenerated,
                TargetName = ownerItemId,
                Parent = project.FindById(ownerItemId)
            });
        }

        public void Remove(InformationPointViewModelConnection infoPointViewModelConnection)
        {
            var item = infoPointViewModelConnection?.ViewModel?.Item;
            if (item != null)
            {
                // Only the item is removed from the project; the tracked view model leaves
                // AllInfoViewModels through OnViewModelRemoving.
                Project?.Remove(item);
            }
        }

        public void RemoveAll()
        {
            // The items are copied into a list first, because removing them can raise
            // ViewModelRemoving, whose handler changes AllInfoViewModels.
            var items = AllInfoViewModels.Select(x => (IItem)x.Item).ToList();
            if (items.Count > 0)
            {
                Project?.RemoveRange(items);
            }
        }

        public void OpenMRTKAddTimelineItemPanel(InformationPointPanelMRTK infoPointPanelMRTK)
        {
            // Inactive objects are searched as well, so a closed panel is still found. The target
            // is taken from the MRTK panel's parents, inactive ones included.
            var panel = Object.FindFirstObjectByType<InformationPointTimelineFilesPanel>(FindObjectsInactive.Include);
            if (panel == null)
            {
                Debug.LogWarning("No timeline files panel in the scene.");
                return;
            }

            panel.Target = infoPointPanelMRTK.GetComponentInParent<InformationPointViewModelConnection>(true);
            panel.Open();
        }

        private void OnViewModelAdded(object sender, ViewModelEventArgs e)
        {
            // The Contains check keeps a view model that is reported twice from being listed twice
            // or announced twice.
            if (e.ItemViewModel is InformationPointViewModel viewModel && !AllInfoViewModels.Contains(viewModel))
            {
                AllInfoViewModels.Add(viewModel);
                OnInfoPointViewModelAdded?.Invoke(viewModel);
            }
        }

        private void OnViewModelRemoving(object sender, ViewModelEventArgs e)
        {
            if (e.ItemViewModel is InformationPointViewModel viewModel)
            {
                AllInfoViewModels.Remove(viewModel);
            }
        }

        private void OnGameObjectAdded(object sender, GameObjectSyncEventArgs e)
        {
            if (e.ViewModel is InformationPointViewModel viewModel)
            {
                // A point placed on a model (no depth) keeps its place in the owner's space: put into its own parent's space.
                var owner = GetViewModelById(viewModel.OwnerItemId);
                var ownerObject = owner != null ? m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(owner) : null;
                if (viewModel.Item.MD == 0 && ownerObject != null && e.GameObject.transform.parent != null)
                {
                    // The owner-local Location is taken to world space by the owner, then into the
                    // new object's parent space. For example, with unscaled, unrotated transforms,
                    // owner at (10,0,0) and Location (1,0,0) gives world (11,0,0); with the parent
                    // at (5,0,0), LocalPosition becomes (6,0,0).
                    viewModel.LocalPosition = e.GameObject.transform.parent.InverseTransformPoint(ownerObject.transform.TransformPoint(viewModel.Item.Location));
                }
                // Raised after the position is adjusted, so listeners see the final position.
                OnViewModelGameObjectAdded?.Invoke(viewModel);
            }
        }
    }
}
