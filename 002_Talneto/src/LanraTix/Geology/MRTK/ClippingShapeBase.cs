using UnityEngine;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Geology.MRTK {
/// <summary>
/// Specifies an abstract base clipping shape that also handles transform updates.
/// </summary>
public abstract class ClippingShapeBase : MonoBehaviour
{
        [SerializeField]
        private ClippingShapeType m_clippingShapeType;

        /// <summary>
        /// Which side of the shape should be clipped
        /// </summary>
        public Side ClippingSide = Side.Inside;

        protected IDisplayService m_displayService;

        protected bool m_isActive = false;
        
        public ClippingShapeType ClippingShapeType => m_clippingShapeType;
        
        /// <summary>
        /// Specifies the keyword to use in Shader.EnableKeyword and Shader.DisableKeyword
        /// </summary>
        protected abstract string Keyword { get; }
        
        /// <summary>
        /// Specifies the ID (nameID) of the transform property to update in shaders.
        /// </summary>
        protected abstract int TransformID { get; }
        
        /// <summary>
        /// Specifies the ID (nameID) of the clipping side property to update in shaders
        /// </summary>
        protected abstract int ClippingSideID { get; }

        /// <summary>
        /// Updates the transform data pushed to the material
        /// </summary>
        protected abstract void PushTransformUpdate();

        /// <summary>
        /// Updates the material block with the value of this clipping object's side.
        /// Override this call with your own logic.
        /// </summary>
        /// <param name="block">The material block to update</param>
        protected virtual void UpdateBlockSettings(MaterialPropertyBlock block)
        {
            // Sends the side as +1 or -1 from the Side enum, which is how the shader tells which
            // side to clip.
            block.SetFloat(ClippingSideID, (float)ClippingSide);
        }

        /// <summary>
        /// Updates any shader properties that are global; this takes the place of a
        /// static constructor because this Mono behaviour is not static (and apparently,
        /// it is not possible to retrieve the type data in a static constructor anyway)
        /// </summary>
        protected virtual void UpdateShaderProperties()
        {
        }
        
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // The display service is fetched in Start, so subclasses must not use it in Awake.
            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
            UpdateShaderProperties();
        }

        protected void Update()
        {
            // Inactive shapes skip the per-frame push; the shader keyword being off already
            // disables clipping.
            if (!m_isActive)
            {
                return;
            }
            
            UpdateClippingShape();
        }

        protected virtual void UpdateClippingShape()
        {
            UpdateShaderProperties();
            PushTransformUpdate();
        }

        protected virtual void Enable()
        {
            m_isActive = true;
        }

        protected virtual void Disable()
        {
            m_isActive = false;
        }

        /// <summary>
        /// Enabling or disabling the component toggles the clipping shape, so SetActive on its
        /// object turns clipping on or off.
        /// </summary>
        protected virtual void OnEnable()
        {
            Enable();
        }

        protected virtual void OnDisable()
        {
            Disable();
        }

        /// <summary>
        /// Specifies the possible sides to be clipped by a shape
        /// </summary>
        public enum Side
        {
            /// <summary>
            /// The values are sent to the shader as floats, so they must stay +1 and -1.
            /// </summary>
            Inside = 1,
            Outside = -1
        }
    }
}
