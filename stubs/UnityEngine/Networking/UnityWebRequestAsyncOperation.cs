// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (Unity engine): the AsyncOperation of a sent request;
// awaitable (as the code's await helper makes it), resuming when completed is raised.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        public TaskAwaiter<UnityWebRequestAsyncOperation> GetAwaiter()
        {
            var tcs = new TaskCompletionSource<UnityWebRequestAsyncOperation>();
            completed += _ => tcs.TrySetResult(this);
            if (isDone) tcs.TrySetResult(this);
            return tcs.Task.GetAwaiter();
        }
    }
}
