// Stand-in for UnityEngine.SubsystemManager (Unity engine): the running subsystems; no XR provider runs here, so none.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SubsystemManager
    {
        public static void GetSubsystems<T>(List<T> subsystems) where T : ISubsystem => subsystems.Clear();
    }
}
