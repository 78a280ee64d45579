/*
 * Spins the object each frame while EnableRotation is set, turning Direction * Speed degrees per
 * second; e.g. Speed 50 on the Z axis turns 1 degree in a 0.02 s frame.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class RotateObject : MonoBehaviour
    {
        public float Speed = 50.0f;
        public Vector3 Direction = new Vector3(0,0,1);
        public bool EnableRotation = false;
        void Start()
        {
        }

        void LateUpdate()
        {
            if (EnableRotation)
            {
                transform.Rotate(Direction * Speed * Time.deltaTime);
            }

        }
    }
}
