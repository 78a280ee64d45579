// Stand-in for Unity.Mathematics.math (Unity Mathematics): the functions the code calls.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = (float)Math.PI;
        public static float abs(float x) => Math.Abs(x);
        public static double abs(double x) => Math.Abs(x);
        /// <summary>
        /// Math.Abs throws an OverflowException for int.MinValue. Unity.Mathematics computes
        /// max(-x, x) instead and returns int.MinValue unchanged.
        /// </summary>
        public static int abs(int x) => Math.Abs(x);
        public static float3 abs(float3 x) => new float3(Math.Abs(x.x), Math.Abs(x.y), Math.Abs(x.z));
        public static float clamp(float x, float a, float b) => Math.Max(a, Math.Min(b, x));
        public static double clamp(double x, double a, double b) => Math.Max(a, Math.Min(b, x));
        public static int clamp(int x, int a, int b) => Math.Max(a, Math.Min(b, x));
        public static float3 clamp(float3 x, float3 a, float3 b) => new float3(clamp(x.x, a.x, b.x), clamp(x.y, a.y, b.y), clamp(x.z, a.z, b.z));
        public static float min(float a, float b) => Math.Min(a, b);
        public static float max(float a, float b) => Math.Max(a, b);
        public static float3 min(float3 a, float3 b) => new float3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static float3 max(float3 a, float3 b) => new float3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static double dot(double3 a, double3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float length(float3 v) => (float)Math.Sqrt(dot(v, v));
        public static double length(double3 v) => Math.Sqrt(dot(v, v));
        public static float distance(float3 a, float3 b) => length(a - b);
        public static float3 normalize(float3 v) => v / length(v);
        public static float3 lerp(float3 a, float3 b, float t) => a + (b - a) * t;
        public static float lerp(float a, float b, float t) => a + (b - a) * t;
        public static float3 mul(quaternion q, float3 v) => (UnityEngine.Quaternion)q * (UnityEngine.Vector3)v;
        public static float radians(float degrees) => degrees * (PI / 180f);
        public static float degrees(float radians) => radians * (180f / PI);
        public static bool any(bool3 x) => x.x || x.y || x.z;
        public static bool all(bool3 x) => x.x && x.y && x.z;
        public static bool3 isnan(float3 x) => new bool3(float.IsNaN(x.x), float.IsNaN(x.y), float.IsNaN(x.z));
        public static float3 round(float3 x) => new float3(round(x.x), round(x.y), round(x.z));
        public static float saturate(float x) => clamp(x, 0f, 1f);
        public static int floor(int x) => x;
        public static float floor(float x) => (float)Math.Floor(x);
        public static float ceil(float x) => (float)Math.Ceiling(x);
        public static float round(float x) => (float)Math.Round(x);
    }
}
