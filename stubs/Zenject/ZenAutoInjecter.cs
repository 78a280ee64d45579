// Stand-in for Zenject.ZenAutoInjecter (Zenject): put on a prefab's root, it injects the instance's hierarchy in its Awake
// from the container of the context above it, else of its scene's SceneContext, else of the ProjectContext.
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class ZenAutoInjecter : MonoBehaviour
    {
        public enum ContainerSources { SceneContext, ProjectContext, SearchHierarchy }

        [SerializeField] private ContainerSources _containerSource = ContainerSources.SearchHierarchy;
        private bool _hasInjected;

        public ContainerSources ContainerSource { get => _containerSource; set => _containerSource = value; }

        public void Awake()
        {
            if (_hasInjected) return;
            _hasInjected = true;
            LookupContainer().InjectGameObject(gameObject);
        }

        private DiContainer LookupContainer()
        {
            if (_containerSource == ContainerSources.ProjectContext) return ProjectContext.Instance.Container;
            var parent = _containerSource == ContainerSources.SearchHierarchy ? GetComponentInParent<Context>() : null;
            if (parent != null) return parent.Container;
            var scene = FindObjectsOfType<SceneContext>().FirstOrDefault(c => c.HasInstalled && c.gameObject.scene == gameObject.scene);
            return scene != null ? scene.Container : ProjectContext.Instance.Container;
        }
    }
}
