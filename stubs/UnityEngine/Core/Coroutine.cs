// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, stepped by the EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_WaitUntil;
        internal int m_ResumeFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
        {
            m_Owner = owner; m_Root = root; m_Method = method;
            m_Stack.Push(root);
        }
    }
}
