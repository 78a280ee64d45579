// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): adds a persistent listener to an event, as the inspector
// saves one with a scene or prefab.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(new PersistentCall((UnityEngine.Object)call.Target, call.Method.Name));
    }
}
