/*
 * Shared base for factories of surface view models: CreateSurface instantiates whatever prefab a
 * subclass passes and makes it selectable for the view model.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public abstract class SurfaceGameObjectFactory<TViewModel, TConnection> : GameObjectFactory<TViewModel, TConnection>
        where TViewModel : SurfaceViewModel
        where TConnection : ViewModelConnection<TViewModel>
    {
        protected GameObject CreateSurface(SurfaceViewModel viewModel, GameObject prefab)
        {
            GameObject gameObject = Instantiate(prefab);
            // The cast throws if the surface view model is not the subclass's view model type.
            AddSelectable(gameObject, (TViewModel)viewModel);
            return gameObject;

        }
    }
}
