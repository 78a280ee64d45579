// Stand-in for UnityEngine.XR.Interaction.Toolkit.UI.XRUIInputModule (XR Interaction Toolkit): no tracked device input to process.
using UnityEngine.EventSystems;

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    public class XRUIInputModule : BaseInputModule
    {
        public override void Process() { }
    }
}
