// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): runtime listeners added, removed and invoked in order.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }
}
