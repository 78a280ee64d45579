/*
 * Builds a microseismic object by handing the microseismic prefab to the shared surface helper,
 * which instantiates it and attaches a selectable for the view model.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class MicroSeismicGameObjectFactory : SurfaceGameObjectFactory<MicroSeismicViewModel, MicroSeismicViewModelConnection>
    {
        protected override GameObject Create(MicroSeismicViewModel viewModel)
        {
            return CreateSurface(viewModel, m_grs.Prefabs.MicroSeismicPrefab);
        }
    }
}
