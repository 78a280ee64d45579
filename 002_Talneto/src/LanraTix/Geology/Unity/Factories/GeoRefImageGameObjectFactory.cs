/*
 * Turns a GeoRefImageViewModel into a scene object. The Create override clones GeoRefImagePrefab
 * from m_grs.Prefabs, passes the clone and the view model to AddSelectable, and returns the clone.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class GeoRefImageGameObjectFactory : GameObjectFactory<GeoRefImageViewModel, GeoRefImageViewModelConnection>
    {
        protected override GameObject Create(GeoRefImageViewModel viewModel)
        {
            var gameObject = Instantiate(m_grs.Prefabs.GeoRefImagePrefab);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
