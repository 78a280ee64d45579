// Stand-in for UnityEngine.EventSystems.StandaloneInputModule (Unity UI).
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : BaseInputModule
    {
        public override void Process() { }
    }
}
