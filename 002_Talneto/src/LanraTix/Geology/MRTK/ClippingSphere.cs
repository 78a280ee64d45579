using UnityEngine;

namespace Talneto.LanraTix.Geology.MRTK
{
    /// <summary>
    /// The actual clipping sphere; this defines a sphere as, well, a sphere.
    /// </summary>
    public class ClippingSphere : ClippingShapeGlobal
    {
        protected override string Keyword => "_LANRATIX_CLIPPING_SPHERE";
        protected override int TransformID => Shader.PropertyToID("_ClipSphereInverseTransform");
        protected override int ClippingSideID => Shader.PropertyToID("_ClipSphereSide");

        protected override void UpdateBlockSettings(MaterialPropertyBlock block)
        {
            base.UpdateBlockSettings(block);
            // The shader gets the world-to-local matrix, so the sphere's radius and shape come
            // from this object's scale.
            block.SetMatrix(TransformID, transform.worldToLocalMatrix);
        }
    }
}
