using UnityEngine;

namespace Talneto.LanraTix.Geology.MRTK {

/// <summary>
/// Clipping box itself. This behaves similarly to the ClippingPlane class; see those comments
/// for specifics.
/// </summary>
public class ClippingBox : ClippingShapeGlobal
{
    /// <summary>
    /// Global shape: the keyword is switched with Shader.EnableKeyword for all materials, and the
    /// transform goes to every registered clippable.
    /// </summary>
    protected override string Keyword => "_LANRATIX_CLIPPING_BOX";
    protected override int TransformID => Shader.PropertyToID("_ClipBoxInverseTransform");
    protected override int ClippingSideID => Shader.PropertyToID("_ClipBoxSide");

    protected override void UpdateBlockSettings(MaterialPropertyBlock block)
    {
        base.UpdateBlockSettings(block);
        // The shader gets the world-to-local matrix, so the box is a unit cube in this object's
        // local space, scaled by the transform.
        block.SetMatrix(TransformID, transform.worldToLocalMatrix);
    }
}

}
