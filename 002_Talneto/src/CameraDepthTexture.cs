using UnityEngine;

//When applied the depth of objects will be saved in the _CameraDepthTexture global shader property.
[ExecuteAlways]
public class CameraDepthTexture : MonoBehaviour
{
    private void OnEnable()
    {
        // Runs in edit mode as well. It needs a Camera on this object and replaces any other depth
        // texture flags.
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
