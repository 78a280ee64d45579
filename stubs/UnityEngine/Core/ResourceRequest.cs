// Stand-in for UnityEngine.ResourceRequest (Unity engine): an asynchronous Resources load, done at once.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }
}
