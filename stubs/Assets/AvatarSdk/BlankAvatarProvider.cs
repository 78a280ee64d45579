// Stand-in for the Avatar SDK's cloud provider (ItSeez3D.AvatarSdk.Core): no avatar cloud here, so every request succeeds at
// once with a blank placeholder (an empty mesh with a 1x1 texture for a head or haircut, no haircuts listed).
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    internal sealed class BlankAvatarProvider : IAvatarProvider
    {
        public AsyncRequest InitializeAsync() => new AsyncRequest { IsDone = true };
        public AsyncRequest<TexturedMesh> GetHeadMeshAsync(string avatarCode, bool withBlendshapes, int detailsLevel = 0, MeshFormat format = MeshFormat.PLY)
            => Blank();
        public AsyncRequest<TexturedMesh> GetHaircutMeshAsync(string avatarCode, string haircutId) => Blank();
        public AsyncRequest<string[]> GetHaircutsIdAsync(string avatarCode) => new AsyncRequest<string[]> { Result = new string[0], IsDone = true };
        public void Dispose() { }

        private static AsyncRequest<TexturedMesh> Blank()
            => new AsyncRequest<TexturedMesh> { Result = new TexturedMesh { mesh = new Mesh(), texture = new Texture2D(1, 1) }, IsDone = true };
    }
}
