// Stand-in for UnityEngine.Events.UnityAction<T0, T1, T2> (Unity engine): a listener with three arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}
