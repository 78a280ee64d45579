/*
 * Keeps the grabbed geology model in step with the 3D control service. A lock toggles whether the
 * model can be manipulated at all, and the rotate mode decides which axes a grab may rotate. Awake
 * subscribes both handlers and applies the current lock, Start applies the current rotate mode,
 * and OnDestroy removes both subscriptions. Leaving 3D mode also tweens the project collection
 * back upright while keeping its heading.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using DG.Tweening;
using UnityEngine;
using Zenject;
using ManipulationMediator = Talneto.LanraTixPlatform.Systems.ObjectManipulation.ManipulationMediator;
using AxisFlags = Talneto.LanraTixPlatform.Systems.ObjectManipulation.AxisFlags;
using GrabRotationLockTransformer = Talneto.LanraTixPlatform.Systems.ObjectManipulation.GrabRotationLockTransformer;

namespace Talneto.LanraTix.Platform.Unity.Controls
{
    public class LockGeoModelHandler : MonoBehaviour
    {
        [SerializeField] private float m_modelResetRotationDuration = 0.5f;

        [SerializeField]
        private ManipulationMediator m_manipulationMediator;

        [SerializeField]
        private GrabRotationLockTransformer m_grabRotationLockTransformer;
        
        private IControl3DService m_control3DService;
        private IProjectService m_projectService;
        
        /// <summary>
        /// Only one reset tween lives at a time. Each mode change kills the previous one, so a
        /// running tween cannot keep rotating the model after 3D rotation is allowed again.
        /// </summary>
        private Tween m_resetRotationTween;

        [Inject]
        private void Construct(IControl3DService control3DService, IProjectService projectService)
        {
            m_control3DService = control3DService;
            m_projectService = projectService; 
        }

        private void Awake()
        {
            // Reads the injected service, so Construct must have run before this Awake.
            m_control3DService.OnLockChanged += SetLock;
            m_control3DService.OnRotateModeChanged += SetRotateLock;
            SetLock(m_control3DService.IsLocked);
        }

        private void Start()
        {
            SetRotateLock(m_control3DService.Allow3DRotation);
        }

        private void OnDestroy()
        {
            m_control3DService.OnLockChanged -= SetLock;
            m_control3DService.OnRotateModeChanged -= SetRotateLock;
        }

        private void SetLock(bool isLocked)
        {
            m_manipulationMediator.ToggleInteraction(!isLocked);
        }

        private void SetRotateLock(bool is3DEnabled)
        {
            if (is3DEnabled)
            {
                m_resetRotationTween?.Kill();
                // Allow z and x axis rotation
                m_grabRotationLockTransformer.RestrictedAxis &= ~AxisFlags.X & ~AxisFlags.Z;
            }
            else
            {
                m_resetRotationTween?.Kill();
                // Reset X and Z rotation, keep Y rotation
                m_resetRotationTween = m_projectService.ProjectCollection.transform
                    .DOLocalRotate(new Vector3(0,  m_projectService.ProjectCollection.transform.localEulerAngles.y, 0), 
                        m_modelResetRotationDuration)
                    .SetEase(Ease.InOutSine);
                // Allow rotation only on Y axis
                m_grabRotationLockTransformer.RestrictedAxis = AxisFlags.X | AxisFlags.Z;
            } 
        }
    }
}
