/*
 * Instantiates the 2D seismic line prefab from the geology resources and attaches a selectable for
 * the view model. It overrides only Create, so attaching and transform setup are left to the base
 * factory.
 */
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Unity.Mathematics;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class SeismicLine2DGameObjectFactory : GameObjectFactory<SeismicLine2DViewModel, SeismicLine2DViewModelConnection>
    {
        protected override GameObject Create(SeismicLine2DViewModel viewModel)
        {
            var gameObject = Instantiate(m_grs.Prefabs.SeismicLine2DPrefab);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }


    }
}
