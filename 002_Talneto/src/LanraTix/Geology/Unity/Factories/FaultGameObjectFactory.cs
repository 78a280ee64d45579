/*
 * Builds fault scene objects through the shared surface creation, using the fault prefab from
 * m_grs.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class FaultGameObjectFactory : SurfaceGameObjectFactory<FaultViewModel, FaultViewModelConnection>
    {
        protected override GameObject Create(FaultViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.FaultPrefab);
        }
    }
}
