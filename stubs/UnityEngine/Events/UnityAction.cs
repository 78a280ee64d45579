// Stand-in for UnityEngine.Events.UnityAction (Unity engine): a listener without arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
