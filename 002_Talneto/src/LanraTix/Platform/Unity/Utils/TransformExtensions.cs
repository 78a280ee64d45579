/*
 * Destroys every child of a transform and returns the transform for chaining; Destroy is deferred,
 * so the children still exist right after the call.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public static class TransformExtensions
    {
        public static Transform Clear(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            return transform;
        }
    }
    
}
