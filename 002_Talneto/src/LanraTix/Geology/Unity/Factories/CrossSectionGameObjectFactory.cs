/*
 * Builds cross-section scene objects through the shared surface creation, using the cross-section
 * prefab from m_grs.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class CrossSectionGameObjectFactory : SurfaceGameObjectFactory<CrossSectionViewModel, CrossSectionViewModelConnection>
    {
        protected override GameObject Create(CrossSectionViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.CrossSectionPrefab);
        }
    }
}
