/*
 * Places the avatar under the main camera each frame and turns its head toward where the camera
 * looks. Update reads the camera pose and limits its pitch. It stores a look-at point, which
 * OnAnimatorIK later hands to the Animator. It then sets the root BodyHeight below the camera,
 * facing the limited horizontal direction.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls {
    public class AvatarTracker : MonoBehaviour {
        /// <summary>
        /// Vertical distance from the camera down to the avatar root, in world units.
        /// </summary>
        public float BodyHeight { get; set; } = 1.36f; 

        [SerializeField]
        private Animator m_animator;

        private Transform m_mainCameraTransform;

        private Vector3? m_lookAtPosition;

        /// <summary>
        /// Caches the main camera transform the first time one exists. It returns false while there
        /// is no main camera, and Update then leaves the avatar where it was.
        /// </summary>
        private bool TryGetCameraTransform(out Transform cameraTransform) {
            if (m_mainCameraTransform == null && Camera.main != null) {
                m_mainCameraTransform = Camera.main.transform;
            }

            cameraTransform = m_mainCameraTransform;
            return cameraTransform != null;
        }

        private void OnAnimatorIK() {
            if (m_lookAtPosition.HasValue) {
                m_animator.SetLookAtPosition(m_lookAtPosition.Value);
                m_animator.SetLookAtWeight(1f);
            }
        }

        public void Update() {
            if (TryGetCameraTransform(out var cameraTransform)) {
                var headPosition = cameraTransform.transform.position;
                // Pitch is held between 30 degrees down and 10 degrees up, and the look-at point
                // lies one unit ahead of the head.
                var clampLookAt = ClampLookAt(cameraTransform.transform.forward, -30f, 10f);
                m_lookAtPosition = headPosition + clampLookAt;

                var position = new Vector3(headPosition.x, headPosition.y - BodyHeight, headPosition.z);
                var forward = new Vector3(clampLookAt.x, 0f, clampLookAt.z);

                transform.position = position;
                transform.forward = forward;
            }
        }

        /// <summary>
        /// Keeps the heading but rebuilds a unit vector whose y is limited to the sines of the two
        /// angles. For example, a steep downward (0,-0.9,0.4) becomes y = -0.5 with horizontal
        /// length 0.866. A purely vertical input has no heading and yields (0, clampedY, 0).
        /// </summary>
        private Vector3 ClampLookAt(Vector3 direction, float minAngle, float maxAngle) {
            float maxSin = Mathf.Sin(maxAngle * Mathf.Deg2Rad);
            float minSin = Mathf.Sin(minAngle * Mathf.Deg2Rad);

            float clampedY = Mathf.Clamp(direction.y, minSin, maxSin);
            float xzPlaneLength = Mathf.Sqrt(1f - clampedY * clampedY);

            Vector3 clampedDirection = new Vector3(direction.x, 0f, direction.z).normalized * xzPlaneLength;
            clampedDirection.y = clampedY;

            return clampedDirection;
        }
    }
}
