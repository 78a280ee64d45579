// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public T GetComponent<T>() => m_GameObject != null ? m_GameObject.GetComponent<T>() : default;
    }
}
