// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of the project's scripts.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
