/*
 * Ray–triangle hit test using the Möller–Trumbore method, which reports whether a ray hits the
 * triangle p1, p2, p3.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.Extensions
{
    public static class RayExtensions
    {
        public static bool CheckTriangleIntersection(this Ray ray, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            var e1 = p2 - p1;
            var e2 = p3 - p1;

            var pvec = Vector3.Cross(ray.direction, e2);
            var det = Vector3.Dot(e1, pvec);

            // A determinant near zero means the ray is parallel to the triangle's plane.
            if (det > -Mathf.Epsilon && det < Mathf.Epsilon)
            {
                return false;
            }

            var inv_det = 1.0f / det;
            var tvec = ray.origin - p1;
            // u and v are barycentric coordinates. A hit needs u ≥ 0, v ≥ 0 and u + v ≤ 1.
            var u = Vector3.Dot(tvec, pvec) * inv_det;

            if (u < 0.0f || u > 1.0f)
            {
                return false;
            }

            var qvec = Vector3.Cross(tvec, e1);
            var v = Vector3.Dot(ray.direction, qvec) * inv_det;

            if (v < 0.0f || u + v > 1.0f)
            {
                return false;
            }

            // This product is the distance t along the ray. Only hits in front of the origin
            // count.
            if (Vector3.Dot(e2, qvec) * inv_det > Mathf.Epsilon)
            {
                return true;
            }

            return false;
        }

    }
}
