using UnityEngine;

namespace Talneto.LanraTix.Geology.MRTK {
/// <summary>
/// The actual clipping plane. This works similarly to ClippingSphere.
/// </summary>
public class ClippingPlane : ClippingShapeGlobal
{
    protected override string Keyword => "_LANRATIX_CLIPPING_PLANE";
    protected override int TransformID => Shader.PropertyToID("_ClipPlane");
    protected override int ClippingSideID => Shader.PropertyToID("_ClipPlaneSide");

    protected override void UpdateBlockSettings(MaterialPropertyBlock block)
    {
        // A plane is defined by its normal vector and its position (maintained by the transform).
        // To project a point into the plane and measure the distance, we can use the dot product
        // So the distance from the plane is along the line P + Dist * n (where n is the normal
        // unit vector, P is the world position of a point). Finding the value of dist yield the distance
        // from the plane.
        // p_dot * n = |n| * |p_dot| * cos(theta) [by dot product]
        // we want just the distance between n and p, so we can reformulate in terms of Pt and Pn,
        // where Pt is the vector from the plane tip to the test point P_dot, and Pn is the vector
        // from the plane tip to the normal vector. Substituting:
        // projection = |Pn| * |Pt| * cos(theta)
        // We can simplify this into just two operations, though;
        // |Pn| * |Pt| * cos(theta) = [Pn * Pt] * cos(theta)
        // and since |Pn| = 1, then cos(theta) is simply:
        // n * Pt and the projdist = normal_vector * distance_to_tip.
        // Finally, we can freely negate both operands.

        base.UpdateBlockSettings(block);

        // The normal points opposite the transform's up axis; w is the plane offset, e.g. normal
        // (0,-1,0) at height 3 gives w = -3.
        Vector3 normalVector = transform.up * -1;
        Vector4 plane = new Vector4(normalVector.x, normalVector.y, normalVector.z, Vector3.Dot(normalVector, transform.position));
        block.SetVector(TransformID, plane);
    }
}

}
