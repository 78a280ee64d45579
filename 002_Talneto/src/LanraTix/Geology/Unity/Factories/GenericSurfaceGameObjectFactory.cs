/*
 * Builds scene objects for generic surfaces through the shared surface creation, using the generic
 * surface prefab from m_grs.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class GenericSurfaceGameObjectFactory : SurfaceGameObjectFactory<GenericSurfaceViewModel, GenericSurfaceViewModelConnection>
    {
        protected override GameObject Create(GenericSurfaceViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.GenericSurfacePrefab);
        }
    }
}
