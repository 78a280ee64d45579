// Stand-in for Unity.Mathematics.int4 (Unity Mathematics): a 4-component int vector with real math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int4 : IEquatable<int4>
    {
        public int x, y, z, w;
        public int4(int x, int y, int z, int w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public int4(int v) { x = v; y = v; z = v; w = v; }
        public static readonly int4 zero = default;
        public int this[int i]
        {
            get => i switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException() };
            set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException(); } }
        }
        public static int4 operator +(int4 a, int4 b) => new int4((int)(a.x + b.x), (int)(a.y + b.y), (int)(a.z + b.z), (int)(a.w + b.w));
        public static int4 operator +(int4 a, int b) => new int4((int)(a.x + b), (int)(a.y + b), (int)(a.z + b), (int)(a.w + b));
        public static int4 operator +(int a, int4 b) => new int4((int)(a + b.x), (int)(a + b.y), (int)(a + b.z), (int)(a + b.w));
        public static int4 operator -(int4 a, int4 b) => new int4((int)(a.x - b.x), (int)(a.y - b.y), (int)(a.z - b.z), (int)(a.w - b.w));
        public static int4 operator -(int4 a, int b) => new int4((int)(a.x - b), (int)(a.y - b), (int)(a.z - b), (int)(a.w - b));
        public static int4 operator -(int a, int4 b) => new int4((int)(a - b.x), (int)(a - b.y), (int)(a - b.z), (int)(a - b.w));
        public static int4 operator *(int4 a, int4 b) => new int4((int)(a.x * b.x), (int)(a.y * b.y), (int)(a.z * b.z), (int)(a.w * b.w));
        public static int4 operator *(int4 a, int b) => new int4((int)(a.x * b), (int)(a.y * b), (int)(a.z * b), (int)(a.w * b));
        public static int4 operator *(int a, int4 b) => new int4((int)(a * b.x), (int)(a * b.y), (int)(a * b.z), (int)(a * b.w));
        public static int4 operator /(int4 a, int4 b) => new int4((int)(a.x / b.x), (int)(a.y / b.y), (int)(a.z / b.z), (int)(a.w / b.w));
        public static int4 operator /(int4 a, int b) => new int4((int)(a.x / b), (int)(a.y / b), (int)(a.z / b), (int)(a.w / b));
        public static int4 operator /(int a, int4 b) => new int4((int)(a / b.x), (int)(a / b.y), (int)(a / b.z), (int)(a / b.w));
        public static int4 operator %(int4 a, int4 b) => new int4((int)(a.x % b.x), (int)(a.y % b.y), (int)(a.z % b.z), (int)(a.w % b.w));
        public static int4 operator %(int4 a, int b) => new int4((int)(a.x % b), (int)(a.y % b), (int)(a.z % b), (int)(a.w % b));
        public static int4 operator %(int a, int4 b) => new int4((int)(a % b.x), (int)(a % b.y), (int)(a % b.z), (int)(a % b.w));
        public static int4 operator -(int4 a) => new int4(-a.x, -a.y, -a.z, -a.w);
        /// <summary>
        /// In this stub, == and != return one bool from Equals. Unity.Mathematics returns a bool4
        /// that compares each component.
        /// </summary>
        public static bool operator ==(int4 a, int4 b) => a.Equals(b);
        public static bool operator !=(int4 a, int4 b) => !a.Equals(b);
        public static implicit operator int4(int v) => new int4(v);
        public static implicit operator float4(int4 v) => new float4(v.x, v.y, v.z, v.w);
        public static implicit operator double4(int4 v) => new double4(v.x, v.y, v.z, v.w);
        public bool Equals(int4 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object o) => o is int4 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => $"int4({x}, {y}, {z}, {w})";
    }
}
