using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar
{
    /// <summary>
    /// Draws a world-space UI after the scene, so it stays visible in front of it: its renderers
    /// get RenderQueue; objects drawn on it use a higher queue.
    /// </summary>
    public class WorldSpaceOverlayUI : MonoBehaviour
    {
        [SerializeField] private int m_renderQueue = 4000;

        public int RenderQueue => m_renderQueue;

        private void Start()
        {
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.material.renderQueue = m_renderQueue;
            }
        }
    }
}
