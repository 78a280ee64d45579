/*
 * Clamps the object's world Y position each frame into a band given by Range, shifted by a
 * vertical offset that depends on the running application type. The offset is read once in Awake
 * from the placement configuration, so ServiceContainer must already provide both settings
 * services.
 */
using NaughtyAttributes;
using UnityEngine;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Services;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class YAxisConstraint : MonoBehaviour
    {
        /// <summary>
        /// Lower and upper bounds, relative to the offset, in world units.
        /// </summary>
        [MinMaxSlider(-100, 100)]
        public Vector2 Range;
        
        #region Private Declarations
        private ISettingsService m_settingsService;
        private IPlacementSettings m_placementSettings;
        #endregion

        private float m_offset;
        void Awake()
        {
            m_settingsService = ServiceContainer.Instance.GetService<ISettingsService>();
            m_placementSettings = ServiceContainer.Instance.GetService<IPlacementSettings>();
            var placementConfig = m_placementSettings.GetPlacementConfiguration();
            // PCVR and PCIGLOO share the Oculus placement value, and any other type uses no
            // offset.
            switch(m_settingsService.GetApplicationType())
            {
                case ApplicationType.ARFOUNDATION:
                    m_offset = placementConfig.Space3DPosition_EditorAR.y;
                    break;
                case ApplicationType.HOLOLENS:
                    m_offset = placementConfig.Space3DPosition_HololensOffset.y;
                    break;
                case ApplicationType.OCULUS:
                    m_offset = placementConfig.Space3DPosition_Oculus.y;
                    break;
                case ApplicationType.PCVR:
                    m_offset = placementConfig.Space3DPosition_Oculus.y;
                    break;
                case ApplicationType.PCIGLOO:
                    m_offset = placementConfig.Space3DPosition_Oculus.y;
                    break;
                default:
                    m_offset = 0;
                    break;
            }

        }

        void LateUpdate()
        {
            // E.g. offset 1.2 and Range (-0.5, 2) keep Y between 0.7 and 3.2; only Y is changed,
            // while X and Z stay as they are.
            if (transform.position.y <= m_offset + Range.x)
            {
                transform.position = new Vector3(transform.position.x, m_offset + Range.x, transform.position.z);
            }

            if (transform.position.y >= m_offset + Range.y)
            {
                transform.position = new Vector3(transform.position.x, m_offset + Range.y, transform.position.z);
            }
        }
    }
}
