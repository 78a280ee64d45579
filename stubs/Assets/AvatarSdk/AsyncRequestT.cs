// Stand-in for ItSeez3D.AvatarSdk.Core.AsyncRequest<T> (Avatar SDK): an AsyncRequest with a result.
namespace ItSeez3D.AvatarSdk.Core
{
    public class AsyncRequest<T> : AsyncRequest
    {
        public AsyncRequest(string state = "") : base(state) { }

        public T Result { get; set; }
    }
}
