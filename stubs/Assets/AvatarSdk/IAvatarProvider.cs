// Stand-in for ItSeez3D.AvatarSdk.Core.IAvatarProvider (Avatar SDK): the avatar service's requests.
using System;

namespace ItSeez3D.AvatarSdk.Core
{
    public interface IAvatarProvider : IDisposable
    {
        AsyncRequest InitializeAsync();
        AsyncRequest<TexturedMesh> GetHeadMeshAsync(string avatarCode, bool withBlendshapes, int detailsLevel = 0, MeshFormat format = MeshFormat.PLY);
        AsyncRequest<TexturedMesh> GetHaircutMeshAsync(string avatarCode, string haircutId);
        AsyncRequest<string[]> GetHaircutsIdAsync(string avatarCode);
    }
}
