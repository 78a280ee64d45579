// Stand-in for the Avatar SDK's cloud provider (ItSeez3D.AvatarSdk.Core): the avatar cloud is not reachable here, so every
// request fails.
namespace ItSeez3D.AvatarSdk.Core
{
    internal sealed class UnavailableAvatarProvider : IAvatarProvider
    {
        private const string Message = "The Avatar SDK cloud is not available.";

        public AsyncRequest InitializeAsync() => Fail(new AsyncRequest());
        public AsyncRequest<TexturedMesh> GetHeadMeshAsync(string avatarCode, bool withBlendshapes, int detailsLevel = 0, MeshFormat format = MeshFormat.PLY)
            => Fail(new AsyncRequest<TexturedMesh>());
        public AsyncRequest<TexturedMesh> GetHaircutMeshAsync(string avatarCode, string haircutId) => Fail(new AsyncRequest<TexturedMesh>());
        public AsyncRequest<string[]> GetHaircutsIdAsync(string avatarCode) => Fail(new AsyncRequest<string[]>());
        public void Dispose() { }

        private static T Fail<T>(T request) where T : AsyncRequest
        {
            request.SetError(Message);
            return request;
        }
    }
}
