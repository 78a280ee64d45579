// Stand-in for OVRTask<T> (Meta XR Core SDK): an awaitable result of the headset runtime; here always already complete.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

public readonly struct OVRTask<T>
{
    private readonly T m_result;

    internal OVRTask(T result) { m_result = result; }

    public TaskAwaiter<T> GetAwaiter() => Task.FromResult(m_result).GetAwaiter();
}
