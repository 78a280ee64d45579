/*
 * Turns a GeoTargetViewModel into a scene object. The Create override clones GeoTargetPrefab from
 * m_grs.Prefabs, passes the clone and the view model to AddSelectable, and returns the clone.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class GeoTargetGameObjectFactory : GameObjectFactory<GeoTargetViewModel, GeoTargetViewModelConnection>
    {
        protected override GameObject Create(GeoTargetViewModel viewModel)
        {
            var gameObject = Instantiate(m_grs.Prefabs.GeoTargetPrefab);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
