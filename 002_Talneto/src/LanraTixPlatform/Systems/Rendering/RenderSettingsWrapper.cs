using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Rendering
{
    /// <summary>
    /// A world's lighting settings (sky, ambient light, fog), applied when the world is entered.
    /// </summary>
    [CreateAssetMenu(menuName = "LanraTix/Render Settings")]
    public class RenderSettingsWrapper : ScriptableObject
    {
        [SerializeField] private Material m_skybox;
        [SerializeField] private Color m_ambientLight = Color.gray;
        [SerializeField] private bool m_fog;
        [SerializeField] private Color m_fogColor = Color.gray;
        [SerializeField] private float m_fogDensity = 0.01f;

        public void SetRenderSettingsFromWrapper()
        {
            RenderSettings.skybox = m_skybox;
            RenderSettings.ambientLight = m_ambientLight;
            RenderSettings.fog = m_fog;
            RenderSettings.fogColor = m_fogColor;
            RenderSettings.fogDensity = m_fogDensity;
        }
    }
}
