// Stand-in for UnityEngine.InputSystem.UI.InputSystemUIInputModule (Unity Input System): imported by the code; no pointer input to process.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        public override void Process() { }
    }
}
