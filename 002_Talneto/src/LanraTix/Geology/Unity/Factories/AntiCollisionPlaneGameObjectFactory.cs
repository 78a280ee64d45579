/*
 * Builds the scene object for an anti-collision plane view model through the shared surface
 * creation, using the anti-collision plane prefab from m_grs.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class AntiCollisionPlaneGameObjectFactory : SurfaceGameObjectFactory<AntiCollisionPlaneViewModel, AntiCollisionPlaneViewModelConnection>
    {
        protected override GameObject Create(AntiCollisionPlaneViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.AntiCollisionPlanePrefab);
        }
    }
}
