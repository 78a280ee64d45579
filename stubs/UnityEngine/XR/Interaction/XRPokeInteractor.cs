// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRPokeInteractor (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRPokeInteractor : XRBaseInteractor
    {
    }
}
