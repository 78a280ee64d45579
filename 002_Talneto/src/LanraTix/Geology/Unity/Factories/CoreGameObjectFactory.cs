using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    /// <summary>
    /// Cores have no prefab: an object named after the item with the mesh parts its updater fills (mesh, renderer,
    /// collider, drawn with the core shader) and a child holding the core's label at a fixed scale.
    /// </summary>
    public class CoreGameObjectFactory : GameObjectFactory<CoreViewModel, CoreViewModelConnection>
    {
        protected override GameObject Create(CoreViewModel viewModel)
        {
            var gameObject = base.Create(viewModel);
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(m_container.Resolve<ShaderConfig>().CoreShader);
            gameObject.AddComponent<MeshCollider>().enabled = false;
            var label = new GameObject("Label");
            label.transform.SetParent(gameObject.transform, false);
            AddComponent<FixedScale>(label);
            AddSelectable(gameObject, viewModel);
            return gameObject;
        }
    }
}
