/*
 * Overrides the rotation of a grabbed pose so the object faces the main camera, or faces away from
 * it when FaceAwayFromUser is set.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class GrabFaceUserTransformer : CustomTransformer
    {
        public bool FaceAwayFromUser;

        private Camera m_mainCamera;
        
        private void Awake()
        {
            // The camera is cached once here, so a later change of the main camera is not picked
            // up.
            m_mainCamera = Camera.main;
        }

        public override void OnGrab()
        {

        }

        public override void ProcessTransform(ref TransformPose transformPose)
        {
            Vector3 rotDir = transformPose.Position - m_mainCamera.transform.position;
            // Example: object at (0,0,5) and camera at the origin gives rotDir (0,0,5). By
            // default, -rotDir points the object's forward axis along -z, back toward the camera.
            transformPose.Rotation = Quaternion.LookRotation(FaceAwayFromUser ? rotDir : -rotDir);
        }
    }
}
