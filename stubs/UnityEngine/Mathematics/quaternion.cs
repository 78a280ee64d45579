// Stand-in for Unity.Mathematics.quaternion (Unity Mathematics): a rotation as a float4 value.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion : IEquatable<quaternion>
    {
        public float4 value;
        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }
        public quaternion(float4 value) { this.value = value; }
        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        /// <summary>Euler angles in radians, applied in Unity.Mathematics' default order ZXY (z first).</summary>
        public static quaternion Euler(float x, float y, float z) => Euler(new float3(x, y, z));
        public static quaternion Euler(float3 xyz)
        {
            var q = UnityEngine.Quaternion.Euler(xyz.x * UnityEngine.Mathf.Rad2Deg, xyz.y * UnityEngine.Mathf.Rad2Deg, xyz.z * UnityEngine.Mathf.Rad2Deg);
            return q;
        }
        public static quaternion LookRotation(float3 forward, float3 up) => UnityEngine.Quaternion.LookRotation(forward, up);

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);
        public static implicit operator quaternion(UnityEngine.Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public bool Equals(quaternion o) => value.Equals(o.value);
        public override bool Equals(object o) => o is quaternion q && Equals(q);
        public override int GetHashCode() => value.GetHashCode();
        /// <summary>
        /// The text has no f suffix on the components, unlike Unity.Mathematics, which prints each
        /// one as, for example, 0f.
        /// </summary>
        public override string ToString() => $"quaternion({value.x}, {value.y}, {value.z}, {value.w})";
    }
}
