// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled; enabling calls OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value || m_Destroyed) return;
                m_Enabled = value;
                if (m_GameObject == null || !m_GameObject.activeInHierarchy || !m_Awoken) return;
                if (value) Lifecycle.Enable(this); else Lifecycle.Disable(this, false);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_EnabledCalled && !m_Destroyed;
    }
}
