// Stand-in for Zenject.SceneContext (Zenject): the context of a scene. On Awake it builds its container (parented to
// the scene contexts named by ParentContractNames, else to the ProjectContext), queues the scene's MonoBehaviours for
// injection, runs its installers, injects, and makes the NonLazy bindings. With _parentNewObjectsUnderSceneContext its
// container instantiates new objects under it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        [SerializeField] private bool _autoRun = true;
        [SerializeField] private List<string> _contractNames = new List<string>();
        [SerializeField] private List<string> _parentContractNames = new List<string>();
        [SerializeField] private bool _parentNewObjectsUnderSceneContext;
        private DiContainer m_Container;

        public override DiContainer Container => m_Container;

        public bool HasInstalled => m_Container != null;

        public IEnumerable<string> ContractNames
        {
            get => _contractNames;
            set { _contractNames.Clear(); _contractNames.AddRange(value); }
        }

        public IEnumerable<string> ParentContractNames
        {
            get => _parentContractNames;
            set { _parentContractNames.Clear(); _parentContractNames.AddRange(value); }
        }

        protected virtual void Awake()
        {
            if (_autoRun) Run();
        }

        public void Run()
        {
            if (HasInstalled) return;
            var parents = _parentContractNames.Count == 0
                ? new[] { ProjectContext.Instance.Container }
                : FindObjectsOfType<SceneContext>().Where(c => c != this && c.HasInstalled && c._contractNames.Intersect(_parentContractNames).Any())
                    .Select(c => c.Container).ToArray();
            if (_parentContractNames.Count > 0 && parents.Length == 0)
                throw new ZenjectException($"SceneContext found no parent with contract names {string.Join(", ", _parentContractNames)}.");
            m_Container = new DiContainer(parents) { DefaultParent = _parentNewObjectsUnderSceneContext ? transform : null };
            m_Container.Bind<SceneContext>().FromInstance(this);
            InstallAndResolve(gameObject.scene.GetRootGameObjects());
        }
    }
}
