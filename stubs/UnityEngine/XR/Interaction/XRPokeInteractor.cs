// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRPokeInteractor (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRPokeInteractor : XRBaseInteractor
    {
        public float pokeDepth { get; set; } = 0.1f;
    }
}
