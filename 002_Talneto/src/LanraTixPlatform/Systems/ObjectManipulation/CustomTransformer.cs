/*
 * Base class for pose filters applied during a grab. OnGrab captures start-of-grab state. Process
 * passes the pose by reference to ProcessTransform only while IsActive is true, and otherwise
 * leaves it unchanged.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public abstract class CustomTransformer : MonoBehaviour
    {
        public bool IsActive = true;
        
        public abstract void OnGrab();

        public abstract void ProcessTransform(ref TransformPose transformPose);

        public void Process(ref TransformPose transformPose)
        {
            if (IsActive)
            {
                ProcessTransform(ref transformPose);   
            }
        }
    }
}
