/*
 * Keeps the game object the base factory creates for a core set view model and only adds selection
 * to it, bound to that view model.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class CoreSetGameObjectFactory : GameObjectFactory<CoreSetViewModel, CoreSetViewModelConnection>
    {
        protected override GameObject Create(CoreSetViewModel viewModel)
        {
            var gameObject = base.Create(viewModel);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
