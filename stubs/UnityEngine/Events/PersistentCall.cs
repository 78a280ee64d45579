// Stand-in for UnityEngine.Events.PersistentCall (Unity engine): a listener saved with its event, as its target object and
// method name, so a copy of the event (Instantiate) calls the copied target; the method is called with no argument.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] private Object m_Target;
        [SerializeField] private string m_MethodName;

        public PersistentCall(Object target, string methodName)
        {
            m_Target = target;
            m_MethodName = methodName;
        }

        public void Invoke()
        {
            if (m_Target != null) ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), m_Target, m_MethodName))();
        }
    }
}
