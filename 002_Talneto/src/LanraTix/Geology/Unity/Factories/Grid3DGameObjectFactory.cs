using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class Grid3DGameObjectFactory : GameObjectFactory<Grid3DViewModel, Grid3DViewModelConnection>
    {
        protected override GameObject Create(Grid3DViewModel viewModel)
        {
            GameObject gameObject = Instantiate(m_grs.Prefabs.Grid3DPrefab);
            AddSelectable(gameObject, viewModel);

            // Each lookup takes the new instance, so these calls have to follow Instantiate.
            GameObject fullObject = viewModel.GetSliceGameObject(gameObject, GridMeshType.FULL);
            GameObject iLine = viewModel.GetSliceGameObject(gameObject, GridMeshType.ISLICE);
            GameObject jLine = viewModel.GetSliceGameObject(gameObject, GridMeshType.JSLICE);
            GameObject kLine = viewModel.GetSliceGameObject(gameObject, GridMeshType.KSLICE);

            GameObject iFence = viewModel.GetSliceGameObject(gameObject, GridMeshType.IFENCE);
            GameObject jFence = viewModel.GetSliceGameObject(gameObject, GridMeshType.JFENCE);
            GameObject faults = viewModel.GetSliceGameObject(gameObject, GridMeshType.FAULTS);

            // Unity's object truth test is false for null or destroyed objects, so a part the view
            // model did not supply is skipped instead of getting a Selectable.
            if (fullObject) AddSelectable(fullObject, viewModel);
            if(iLine) AddSelectable(iLine, viewModel);
            if(jLine) AddSelectable(jLine, viewModel);
            if(kLine) AddSelectable(kLine, viewModel);
            if (iFence) AddSelectable(iFence, viewModel);
            if (jFence) AddSelectable(jFence, viewModel);
            if (faults) AddSelectable(faults, viewModel);

            return gameObject;
        }
    }
}
