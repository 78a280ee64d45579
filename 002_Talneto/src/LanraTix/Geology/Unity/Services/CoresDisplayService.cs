/*
 * Sets per-renderer shader parameters for core display through one reused MaterialPropertyBlock,
 * so renderers that share a material can still look different. Each setter copies the renderer's
 * current block, changes only its own components and writes the block back. As a result, values
 * set by other methods survive. _CoreControls packs brightness in x, contrast in y and the
 * color-set on/off flag in w, and _BackgroundColor holds the background color and alpha.
 */
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Services
{
    public class CoresDisplayService : ICoresDisplayService
    {
        private IDisplayService m_displayService;
        private IResourcesService m_resourcesService;
        private IPropertyService m_propertyService;
        /// <summary>
        /// Shared by every call and renderer. It carries no state between calls because each method
        /// refills it from the renderer before editing.
        /// </summary>
        private MaterialPropertyBlock m_materialProperties;

        /// <summary>
        /// Property IDs are looked up once per instance, so the per-call setters avoid string
        /// lookups.
        /// </summary>
        private readonly int m_customProperty = Shader.PropertyToID("_CoreControls");
        private readonly int m_colorSetProperty = Shader.PropertyToID("_ColorSetTex");
        private readonly int m_backgroundColor = Shader.PropertyToID("_BackgroundColor");
        
        public CoresDisplayService(IDisplayService displayService, IResourcesService resourcesService, IPropertyService propertyService)
        {
            m_materialProperties = new MaterialPropertyBlock();
            m_displayService = displayService;
            m_resourcesService = resourcesService;
            m_propertyService = propertyService;
        }

        public void SetColorSet(Renderer coreRenderer, string colorSet, bool active = true)
        {
            var texture = m_resourcesService.GetTexture(colorSet);
            
            // A missing texture forces the flag off, so a color set with no texture gives w = 0
            // even when active was requested.
            if (texture == null)
                active = false;
            
            m_propertyService.SetTexture(coreRenderer, texture, m_colorSetProperty);

            // GetPropertyBlock replaces the block's contents with the renderer's current values,
            // so x and y written earlier are kept.
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var properties = m_materialProperties.GetVector(m_customProperty);
            // Convert.ToInt32 maps true to 1 and false to 0, so w becomes 1.0 or 0.0.
            properties.w = System.Convert.ToInt32(active);
            m_materialProperties.SetVector(m_customProperty, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

        public void SetBrightness(Renderer coreRenderer, float value)
        {
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var properties = m_materialProperties.GetVector(m_customProperty);
            properties.x = value;
            m_materialProperties.SetVector(m_customProperty, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

        public void SetContrast(Renderer coreRenderer, float value)
        {
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var properties = m_materialProperties.GetVector(m_customProperty);
            properties.y = value;
            m_materialProperties.SetVector(m_customProperty, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

        /// <summary>
        /// Writes brightness and contrast in a single read-modify-write instead of two.
        /// </summary>
        public void SetCustomProperties(Renderer coreRenderer, float brightness, float contrast)
        {
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var properties = m_materialProperties.GetVector(m_customProperty);
            properties.x = brightness;
            properties.y = contrast;
            m_materialProperties.SetVector(m_customProperty, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

        public void SetBackgroundColor(Renderer coreRenderer, Color color)
        {
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var current = m_materialProperties.GetColor(m_backgroundColor);
            // The stored alpha is kept so that this call and SetBackgroundAlpha don't overwrite
            // each other. For example, red after an alpha of 0.5 gives (1, 0, 0, 0.5).
            var properties = new Color(color.r , color.g, color.b , current.a);
            m_materialProperties.SetVector(m_backgroundColor, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

        public void SetBackgroundAlpha(MeshRenderer coreRenderer, float alpha)
        {
            coreRenderer.GetPropertyBlock(m_materialProperties);
            var properties = m_materialProperties.GetColor(m_backgroundColor);
            // Only alpha changes. The color's red, green and blue come from the renderer's current
            // block.
            properties.a = alpha;
            m_materialProperties.SetVector(m_backgroundColor, properties);
            coreRenderer.SetPropertyBlock(m_materialProperties);
        }

    }
}
