// Stand-in for ItSeez3D.AvatarSdk.Core.AsyncRequest (Avatar SDK): an operation that finishes or fails later; yielding it in a
// coroutine waits for it.
using System.Collections;

namespace ItSeez3D.AvatarSdk.Core
{
    public class AsyncRequest : IEnumerator
    {
        public AsyncRequest(string state = "") { }

        public bool IsDone { get; set; }
        public bool IsError { get; private set; }
        public string ErrorMessage { get; private set; }

        public void SetError(string message)
        {
            ErrorMessage = message;
            IsError = true;
            IsDone = true;
        }

        public IEnumerator Await()
        {
            while (!IsDone && !IsError) yield return null;
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone && !IsError;
        void IEnumerator.Reset() { }
    }
}
