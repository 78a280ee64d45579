using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    /// <summary>
    /// Cores and core sets have no prefab: an empty object named after the item, drawn by its
    /// connection.
    /// </summary>
    public class CoreGameObjectFactory : GameObjectFactory<CoreViewModel, CoreViewModelConnection>
    {
        protected override GameObject Create(CoreViewModel viewModel)
        {
            var gameObject = base.Create(viewModel);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
