/*
 * Builds a horizon's scene object by passing the horizon prefab to the shared surface helper,
 * which instantiates it and makes it selectable.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class HorizonGameObjectFactory : SurfaceGameObjectFactory<HorizonViewModel, HorizonViewModelConnection>
    {
        protected override GameObject Create(HorizonViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.HorizonPrefab);
        }
    }
}
