/*
 * Draws a colored laser line from a pointer start to its hit point or, when nothing is hit, to one
 * unit along the ray. Each laser is set up as local or remote through InitializeLaser. Every frame
 * the end marker follows the line's second point, but only a local, visible laser recomputes its
 * positions from input. Visibility follows the collaboration service's laser-enabled event, which
 * is subscribed in Awake and removed in OnDestroy. How the hit is found depends on the application
 * type: AR uses a camera ray starting at the avatar pointer, and other types use the primary
 * pointer's raycast.
 */
using Talneto.LanraTix.Platform.Unity.InputUtility;
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Unity.Networking.Laser
{
    public class LaserControl : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer m_lineRenderer;
        [SerializeField]
        private MeshRenderer m_laserEnd;

        /// <summary>
        /// True for the player's own laser; only then does UpdateLaser compute new positions.
        /// </summary>
        private bool m_localLaser;

        private ICollaborationService m_collaborationService;
        private ApplicationType m_applicationType;
        private IPointerService m_pointerService;

        /// <summary>
        /// Injects the required services for controlling the laser.
        /// </summary>
        /// <param name="collaborationService">interface so the laser can react to the laser toggle</param>
        /// <param name="applicationType"></param>
        /// <param name="pointerService"></param>
        [Inject]
        private void Construct(ICollaborationService collaborationService, ApplicationType applicationType, IPointerService pointerService)
        {
            m_collaborationService = collaborationService;
            m_applicationType = applicationType;
            m_pointerService = pointerService;
        }

        private void Awake()
        {
            // Relies on Construct having run before Awake, since the injected service is used
            // here.
            m_collaborationService.OnLaserEnabled += Service_OnLaserEnabled;
        }

        void OnDestroy()
        {
            m_collaborationService.OnLaserEnabled -= Service_OnLaserEnabled;
        }

        /// <summary>
        /// Initializes all variables form the laser-control.
        /// </summary>
        /// <param name="localLaser">Check if it is a local or remote laser.</param>
        /// <param name="color">Color to give the laser.</param>
        public void InitializeLaser(bool localLaser, Color color)
        {
            // The laser starts hidden and appears only when the laser-enabled event fires or
            // ShowLaser(true) is called.
            ShowLaser(false);

            //Is it a local laser.
            m_localLaser = localLaser;

            //Change the color of the laserpointer.
            m_lineRenderer.startColor = color;
            m_lineRenderer.endColor = color;
            // Assigning through .material gives each renderer its own material instance, so lasers
            // of different players keep separate colors.
            m_lineRenderer.material.color = color;
            m_laserEnd.material.color = color;
        }

        private void Service_OnLaserEnabled(object sender, bool enabled)
        {
            ShowLaser(enabled);
        }

        /// <summary>
        /// Makes it possible to show or hide the laserpointer.
        /// </summary>
        /// <param name="show">Bool to show or hide the laserpointer.</param>
        public void ShowLaser(bool show)
        {
            if(m_lineRenderer == null)
            {
                DebugTools.LogWarning("No linerenderer set");
                return;
            }
            m_lineRenderer.enabled = show;
        }

        private void Update()
        {
            UpdateLaser();
        }

        private void UpdateLaser()
        {
            // With fewer than two points the end marker is left untouched; otherwise it mirrors
            // the line's visibility and sits at the second point, in local space.
            if (m_lineRenderer.positionCount >= 2)
            {
                m_laserEnd.enabled = m_lineRenderer.enabled;
                m_laserEnd.transform.localPosition = m_lineRenderer.GetPosition(1);
            }

            //If this is a remote control laser then there is no need to check if it should be updated, only the local laser needs to be. This is because the RPC will update remote lasers.
            if (!m_localLaser || !m_lineRenderer.enabled)
            {
                return;
            }

            var hitData = GetHitData();
            if(hitData == null)
            {
                return;
            }

            // No hit: the end is clamped to one unit from the start along the ray. Example: start
            // (0,0,0) and end (0,0,5) give offset (0,0,5), normalized (0,0,1), so the end becomes
            // (0,0,1).
            if (hitData.GameObject == null)
            {
                Vector3 offset = (hitData.End - hitData.Start);
                offset = hitData.Start + offset.normalized;
                hitData = new HitData(null, hitData.Start, offset);
            }


            // World points are converted into this transform's local space, the same space the end
            // marker's localPosition reads them in above.
            m_lineRenderer.SetPositions(new Vector3[] { transform.InverseTransformPoint(hitData.Start), transform.InverseTransformPoint(hitData.End) });
        }

        private HitData GetHitData()
        {
            // AR: the camera ray supplies the hit and the end, and the start is replaced by the
            // avatar pointer when one exists.
            if(m_applicationType == ApplicationType.ARFOUNDATION)
            {
                var avatarPointer = InputHitProvider.GetAvatarPointerStart();
                var hitData = InputHitProvider.GetCameraRayPointerHitPosition();
                if (avatarPointer != null)
                {
                    // swap out the pointer start
                    hitData.Start = avatarPointer.position;
                }
                return hitData;
            }

            GameObject hitObject = null;
            Vector3 raycastOrigin = m_pointerService.PrimaryPointer.GetRaycastOrigin();
            // PC modes move only the start to the avatar pointer; the direction and the hit still
            // come from the primary pointer.
            if(m_applicationType == ApplicationType.PCVR || m_applicationType == ApplicationType.PCIGLOO)
            {
                //Change the start so it will start from the avatar head instead of the camera in pc mode
                raycastOrigin = InputHitProvider.GetAvatarPointerStart().position;
            }
            // The default end is one direction vector past the origin. A raycast hit replaces it
            // with the hit point and records the hit object, which decides whether UpdateLaser
            // clamps the length.
            Vector3 end = raycastOrigin + m_pointerService.PrimaryPointer.GetDirection(); ;
            if (m_pointerService.PrimaryPointer.TryGetRaycastHit(out RaycastHit info))
            {
                hitObject = info.transform.gameObject;
                end = info.point;
            }
            return new HitData(hitObject, raycastOrigin, end);
        }
    }
}
