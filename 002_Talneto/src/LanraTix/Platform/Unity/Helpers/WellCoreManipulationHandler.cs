using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Helpers
{
    /// <summary>
    /// The grabbable part of a core on the core table: its mesh and collider, and a handle moved
    /// along the core's length, whose position along the limit is NormalizedPos (0.5 = centre).
    /// </summary>
    public class WellCoreManipulationHandler : MonoBehaviour
    {
        public GameObject Mesh;
        public GameObject ColliderMesh;

        [SerializeField] private Transform m_handle;

        private float m_limit;

        public float NormalizedPos => m_handle != null && m_limit > 0f
            ? Mathf.Clamp01(m_handle.localPosition.y / m_limit + 0.5f)
            : 0.5f;

        /// <summary>Allows or blocks grabbing the core: its collider and handle are shown or hidden.</summary>
        public void Show(bool show)
        {
            if (ColliderMesh != null) ColliderMesh.SetActive(show);
            if (m_handle != null) m_handle.gameObject.SetActive(show);
        }

        /// <summary>Sets how far the handle moves along the core, and keeps it within that length.</summary>
        public void SetLimit(float limit)
        {
            m_limit = Mathf.Max(0f, limit);
            if (m_handle == null) return;
            var position = m_handle.localPosition;
            position.y = Mathf.Clamp(position.y, -m_limit / 2f, m_limit / 2f);
            m_handle.localPosition = position;
        }
    }
}
