// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRSocketInteractor (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRSocketInteractor : XRBaseInteractor
    {
    }
}
