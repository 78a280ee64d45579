// Stand-in for Unity.Mathematics.int3 (Unity Mathematics): a 3-component int vector with real math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int3 : IEquatable<int3>
    {
        public int x, y, z;
        public int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public int3(int v) { x = v; y = v; z = v; }
        public static readonly int3 zero = default;
        public int this[int i]
        {
            get => i switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException() };
            set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException(); } }
        }
        public static int3 operator +(int3 a, int3 b) => new int3((int)(a.x + b.x), (int)(a.y + b.y), (int)(a.z + b.z));
        public static int3 operator +(int3 a, int b) => new int3((int)(a.x + b), (int)(a.y + b), (int)(a.z + b));
        public static int3 operator +(int a, int3 b) => new int3((int)(a + b.x), (int)(a + b.y), (int)(a + b.z));
        public static int3 operator -(int3 a, int3 b) => new int3((int)(a.x - b.x), (int)(a.y - b.y), (int)(a.z - b.z));
        public static int3 operator -(int3 a, int b) => new int3((int)(a.x - b), (int)(a.y - b), (int)(a.z - b));
        public static int3 operator -(int a, int3 b) => new int3((int)(a - b.x), (int)(a - b.y), (int)(a - b.z));
        public static int3 operator *(int3 a, int3 b) => new int3((int)(a.x * b.x), (int)(a.y * b.y), (int)(a.z * b.z));
        public static int3 operator *(int3 a, int b) => new int3((int)(a.x * b), (int)(a.y * b), (int)(a.z * b));
        public static int3 operator *(int a, int3 b) => new int3((int)(a * b.x), (int)(a * b.y), (int)(a * b.z));
        public static int3 operator /(int3 a, int3 b) => new int3((int)(a.x / b.x), (int)(a.y / b.y), (int)(a.z / b.z));
        public static int3 operator /(int3 a, int b) => new int3((int)(a.x / b), (int)(a.y / b), (int)(a.z / b));
        public static int3 operator /(int a, int3 b) => new int3((int)(a / b.x), (int)(a / b.y), (int)(a / b.z));
        public static int3 operator %(int3 a, int3 b) => new int3((int)(a.x % b.x), (int)(a.y % b.y), (int)(a.z % b.z));
        public static int3 operator %(int3 a, int b) => new int3((int)(a.x % b), (int)(a.y % b), (int)(a.z % b));
        public static int3 operator %(int a, int3 b) => new int3((int)(a % b.x), (int)(a % b.y), (int)(a % b.z));
        public static int3 operator -(int3 a) => new int3(-a.x, -a.y, -a.z);
        /// <summary>
        /// In this stub, == and != collapse the three component checks into one bool through
        /// Equals, while the ordering operators below return a bool3. In Unity.Mathematics, == and
        /// != return a bool3 too.
        /// </summary>
        public static bool operator ==(int3 a, int3 b) => a.Equals(b);
        public static bool operator !=(int3 a, int3 b) => !a.Equals(b);
        public static bool3 operator <(int3 a, int3 b) => new bool3(a.x < b.x, a.y < b.y, a.z < b.z);
        public static bool3 operator <(int3 a, int b) => new bool3(a.x < b, a.y < b, a.z < b);
        public static bool3 operator >(int3 a, int3 b) => new bool3(a.x > b.x, a.y > b.y, a.z > b.z);
        public static bool3 operator >(int3 a, int b) => new bool3(a.x > b, a.y > b, a.z > b);
        public static bool3 operator <=(int3 a, int3 b) => new bool3(a.x <= b.x, a.y <= b.y, a.z <= b.z);
        public static bool3 operator <=(int3 a, int b) => new bool3(a.x <= b, a.y <= b, a.z <= b);
        public static bool3 operator >=(int3 a, int3 b) => new bool3(a.x >= b.x, a.y >= b.y, a.z >= b.z);
        public static bool3 operator >=(int3 a, int b) => new bool3(a.x >= b, a.y >= b, a.z >= b);
        public static implicit operator int3(int v) => new int3(v);
        public static implicit operator float3(int3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator double3(int3 v) => new double3(v.x, v.y, v.z);
        public static implicit operator UnityEngine.Vector3Int(int3 v) => new UnityEngine.Vector3Int(v.x, v.y, v.z);
        public static implicit operator int3(UnityEngine.Vector3Int v) => new int3(v.x, v.y, v.z);
        public bool Equals(int3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
        public override bool Equals(object o) => o is int3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"int3({x}, {y}, {z})";
    }
}
