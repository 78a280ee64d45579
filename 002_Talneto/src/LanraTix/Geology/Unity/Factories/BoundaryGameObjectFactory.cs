/*
 * Builds boundary scene objects through the shared surface creation, using the boundary prefab
 * from m_grs.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class BoundaryGameObjectFactory : SurfaceGameObjectFactory<BoundaryViewModel, BoundaryViewModelConnection>
    {
        protected override GameObject Create(BoundaryViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.BoundaryPrefab);
        }
    }
}
