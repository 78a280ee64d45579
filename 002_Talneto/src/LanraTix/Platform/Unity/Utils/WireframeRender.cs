using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Renders any game object in wireframe mode.
    /// </summary>
    public class WireframeRender : MonoBehaviour
    {
        /// <summary>
        /// These callbacks fire only on a camera, so everything that camera draws is wireframe.
        /// Resetting afterwards keeps other cameras unaffected.
        /// </summary>
        void OnPreRender()
        {
            GL.wireframe = true;
        }

        void OnPostRender()
        {
            GL.wireframe = false;
        }
    }
}
