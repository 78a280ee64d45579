using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Talneto.LanraTix.Geology.MRTK
{
/// <summary>
/// A clipping shape that clips per object it is assigned to.
/// </summary>
public class ClippingBoxPerObject : ClippingShapeBase
{    
    // Each renderer (objects visible to the clipping shape)
    public List<Renderer> Renderers = new List<Renderer>();

    // The inverse transform matrix of the clipping box; updated by UpdateBlockSettings
    private Matrix4x4 clipBoxInverseTransform;

    // Per-renderer material block; this is used to specify the uniforms that change the appearance (i.e., the
    // clipping box-related uniforms) without modifying the material asset.
    protected MaterialPropertyBlock matBlock;

    /// <summary>
    /// Same keyword and uniforms as ClippingBox, but set on each listed renderer's material and
    /// property block instead of globally.
    /// </summary>
    protected override string Keyword => "_LANRATIX_CLIPPING_BOX";

    // The propID values encode the identifiers for the uniform variables in the shader; we ask unity for
    // them by name, and then they can be passed to the material property block to update the uniforms
    protected override int TransformID => Shader.PropertyToID("_ClipBoxInverseTransform");

    protected override int ClippingSideID => Shader.PropertyToID("_ClipBoxSide");

    protected override void Awake()
    {
        base.Awake();
        // A single block is reused for every renderer; UpdateRenderer reads each renderer's block
        // into it first, so values are not carried across renderers.
        matBlock = new MaterialPropertyBlock();
    }

    protected void OnDrawGizmosSelected()
    {
        if (enabled)
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            // Draws a unit cube in local space to match the volume the shader clips.
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }

    /// <summary>
    /// Adds a renderer to the list of objects this clipping shape will trigger for
    /// </summary>
    public void AddRenderer(Renderer renderer)
    {
        Renderers.Add(renderer);
        // Adding re-enables clipping, which turns the keyword on for every renderer in the list,
        // including the new one.
        Enable();
    }

    protected override void PushTransformUpdate()
    {
        Renderers.ForEach(UpdateRenderer);
    }

    // Turns on the clipping box by setting the keyword on each renderer's material.
    protected override void Enable()
    {
        base.Enable();
        // The keyword goes on the shared material, so every renderer using that material is
        // affected, not only the renderers in this list.
        Renderers.ForEach(x => x.sharedMaterial.EnableKeyword(Keyword));
        PushTransformUpdate();
    }

    protected override void Disable()
    {
        base.Disable();
        Renderers.ForEach(x => x.sharedMaterial.DisableKeyword(Keyword));
    }

    // Updates the per-renderer material blocks with the new transform data specific to this clipping box.
    private void UpdateRenderer(Renderer rend)
    {
        rend.GetPropertyBlock(matBlock);
        UpdateBlockSettings(matBlock);
        rend.SetPropertyBlock(matBlock);
    }

    protected override void UpdateBlockSettings(MaterialPropertyBlock block)
    {
        base.UpdateBlockSettings(block);

        // For some reason this caused problems if clipBoxInverseTransform isn't its own matrix4x4 object,
        // so don't try to improve the efficiency by making the inline local again.
        
        // We don't do scale invariant clipping, so the clipping transform is just the inverse of the attached object's transform
        clipBoxInverseTransform = transform.worldToLocalMatrix;
        block.SetMatrix(TransformID, clipBoxInverseTransform);
    }
}

}
