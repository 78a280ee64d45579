// Stand-in for Unity.Mathematics.int2 (Unity Mathematics): a 2-component int vector with real math.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x, y;
        public int2(int x, int y) { this.x = x; this.y = y; }
        public int2(int v) { x = v; y = v; }
        public static readonly int2 zero = default;
        public int this[int i]
        {
            get => i switch { 0 => x, 1 => y, _ => throw new IndexOutOfRangeException() };
            set { switch (i) { case 0: x = value; break; case 1: y = value; break; default: throw new IndexOutOfRangeException(); } }
        }
        public static int2 operator +(int2 a, int2 b) => new int2((int)(a.x + b.x), (int)(a.y + b.y));
        public static int2 operator +(int2 a, int b) => new int2((int)(a.x + b), (int)(a.y + b));
        public static int2 operator +(int a, int2 b) => new int2((int)(a + b.x), (int)(a + b.y));
        public static int2 operator -(int2 a, int2 b) => new int2((int)(a.x - b.x), (int)(a.y - b.y));
        public static int2 operator -(int2 a, int b) => new int2((int)(a.x - b), (int)(a.y - b));
        public static int2 operator -(int a, int2 b) => new int2((int)(a - b.x), (int)(a - b.y));
        public static int2 operator *(int2 a, int2 b) => new int2((int)(a.x * b.x), (int)(a.y * b.y));
        public static int2 operator *(int2 a, int b) => new int2((int)(a.x * b), (int)(a.y * b));
        public static int2 operator *(int a, int2 b) => new int2((int)(a * b.x), (int)(a * b.y));
        public static int2 operator /(int2 a, int2 b) => new int2((int)(a.x / b.x), (int)(a.y / b.y));
        public static int2 operator /(int2 a, int b) => new int2((int)(a.x / b), (int)(a.y / b));
        public static int2 operator /(int a, int2 b) => new int2((int)(a / b.x), (int)(a / b.y));
        public static int2 operator %(int2 a, int2 b) => new int2((int)(a.x % b.x), (int)(a.y % b.y));
        public static int2 operator %(int2 a, int b) => new int2((int)(a.x % b), (int)(a.y % b));
        public static int2 operator %(int a, int2 b) => new int2((int)(a % b.x), (int)(a % b.y));
        public static int2 operator -(int2 a) => new int2(-a.x, -a.y);
        /// <summary>
        /// In this stub, == and != return one bool from Equals. Unity.Mathematics returns a bool2
        /// that compares each component.
        /// </summary>
        public static bool operator ==(int2 a, int2 b) => a.Equals(b);
        public static bool operator !=(int2 a, int2 b) => !a.Equals(b);
        public static implicit operator int2(int v) => new int2(v);
        public static implicit operator float2(int2 v) => new float2(v.x, v.y);
        public static implicit operator double2(int2 v) => new double2(v.x, v.y);
        public static implicit operator UnityEngine.Vector2Int(int2 v) => new UnityEngine.Vector2Int(v.x, v.y);
        public static implicit operator int2(UnityEngine.Vector2Int v) => new int2(v.x, v.y);
        public bool Equals(int2 o) => x.Equals(o.x) && y.Equals(o.y);
        public override bool Equals(object o) => o is int2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"int2({x}, {y})";
    }
}
