// Stand-in for UnityEngine.SubsystemManager (Unity engine): no device subsystems run in the engine stand-in.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SubsystemManager
    {
        public static void GetSubsystems<T>(List<T> subsystems) where T : ISubsystem => subsystems.Clear();
    }
}
