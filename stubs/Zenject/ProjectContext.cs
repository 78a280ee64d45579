// Stand-in for Zenject.ProjectContext (Zenject): the context kept across scenes, parent of every SceneContext's container.
// Made on first use from the "ProjectContext" prefab in Resources if one is there, else as an empty object.
using UnityEngine;

namespace Zenject
{
    public class ProjectContext : Context
    {
        private static ProjectContext s_Instance;
        private DiContainer m_Container;

        public override DiContainer Container => m_Container;

        public static ProjectContext Instance
        {
            get
            {
                if (s_Instance != null) return s_Instance;
                var prefab = Resources.Load<GameObject>("ProjectContext");
                var go = prefab != null ? Instantiate(prefab) : new GameObject("ProjectContext");
                s_Instance = go.GetComponent<ProjectContext>() ?? go.AddComponent<ProjectContext>();
                DontDestroyOnLoad(go);
                s_Instance.m_Container = new DiContainer();
                s_Instance.m_Container.Bind<ProjectContext>().FromInstance(s_Instance);
                s_Instance.InstallAndResolve(new[] { go });
                return s_Instance;
            }
        }
    }
}
