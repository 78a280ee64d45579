/*
 * Instantiates the area prefab from m_grs directly, rather than through the base Create, and makes
 * the new object selectable for its view model.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class AreaGameObjectFactory : GameObjectFactory<AreaViewModel, AreaViewModelConnection>
    {
        protected override GameObject Create(AreaViewModel viewModel)
        {
            var gameObject = Instantiate(m_grs.Prefabs.AreaPrefab);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
