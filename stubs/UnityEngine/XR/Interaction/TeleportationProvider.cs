// Stand-in for UnityEngine.XR.Interaction.Toolkit.TeleportationProvider (XR Interaction Toolkit): no device asks it to teleport.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class TeleportationProvider : LocomotionProvider
    {
    }
}
