// Stand-in for IEnumeratorAwaitExtensions (AsyncAwaitUtil): awaiting an AsyncOperation resumes when it completes.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public static class IEnumeratorAwaitExtensions
{
    public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
    {
        var tcs = new TaskCompletionSource<bool>();
        operation.completed += _ => tcs.TrySetResult(true);
        return ((Task)tcs.Task).GetAwaiter();
    }
}
