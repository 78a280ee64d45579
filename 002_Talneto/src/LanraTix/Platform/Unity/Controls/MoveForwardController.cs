/*
 * Reports how far the main camera moved since the last query, reversed and scaled by the runtime
 * forward-movement sensitivity.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controls
{
    public class MoveForwardController : MonoBehaviour
    {
        private Talneto.LanraTix.Platform.Unity.Settings.RuntimeVariableSettings m_Settings;
        private Vector3 m_currentCameraPos;
    
        private void Awake()
        {
            m_Settings = ServiceContainer.Instance.GetService<RuntimeVariableSettings>();
        }
    
        private void OnEnable()
        {
            // Resets the baseline so motion while disabled is not reported.
            m_currentCameraPos = Camera.main.transform.position;
        }
    
        public Vector3 GetForwardMovement()
        {
            var newCurrentCameraPos = Camera.main.transform.position;
            // Old minus new: a camera moving from (0,0,0) to (0,0,2) with sensitivity 0.5 yields
            // (0,0,-1). Each call consumes the delta, so an immediate second call returns zero
            // unless the camera moved again.
            var vector = m_currentCameraPos - newCurrentCameraPos;
            m_currentCameraPos = newCurrentCameraPos;
    
            return vector * m_Settings.forwardMovementSensitivity;
        }
    }
}
