/*
 * Keeps the object's world scale uniform every frame by forcing its Y and Z to its world X scale.
 */
using Talneto.LanraTix.Platform.Unity.Extensions;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class UniformGlobalScale : MonoBehaviour
    {
        [ReadOnly]
        [InfoBox("The TargetScale is based on the X axes. The Y and Z axes will match that.")]
        public float TargetScale;
        void Awake()
        {
            SetScale();
        }

        void Update()
        {
            SetScale();
        }

        void SetScale()
        {
            TargetScale = transform.lossyScale.x;
            // E.g. a lossy scale of (2, 1, 1) sets TargetScale to 2 and requests (2, 2, 2); the
            // exact float comparison triggers this on any difference.
            if (transform.lossyScale.y != TargetScale || transform.lossyScale.z != TargetScale)
            {
                transform.SetGlobalScale(new Vector3(TargetScale, TargetScale, TargetScale));
            }
        }
    }
}
