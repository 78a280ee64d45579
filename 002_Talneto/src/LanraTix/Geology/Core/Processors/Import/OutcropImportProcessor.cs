/*
 * Imports an outcrop as a textured triangle-mesh surface through the shared surface import
 * pipeline. GetParts adds every JPEG blob from a "textures" tree beside the entity to the base
 * parts, so those images travel with the import. ReadSurface maps the outcrop buffer and registers
 * each trimesh part on the surface with its vertices, triangles, UVs and color. It then resolves
 * the part's texture by SHA-256 hash through the blob's parent and loads it into a Texture2D.
 * Loaded textures are cached per hash within one read.
 */
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry;
using Talneto.LanraTix.Data.Geometry.Unity;
using Talneto.LanraTix.Data.Repository;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Unity.Services;
using Google.FlatBuffers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Processors.Import
{
    internal sealed class OutcropImportProcessor : SurfaceImportProcessorBase<OutcropT>
    {
        #region Overrides of BufferProcessorBase<OutcropT,Surface>

        /// <summary>
        /// Base parts come first, then one part per texture image; with no textures tree the
        /// sequence is just the base parts.
        /// </summary>
        protected override IEnumerable<ProcessorPart> GetParts(IRepositoryBlob root)
        {
            foreach (var part in base.GetParts(root))
                yield return part;

            foreach (var blob in GetTextureBlobs(root))
                yield return ProcessorPart.For(blob);
        }

        protected override async Task<Representation> ReadSurface(Surface surface, IRepositoryBlob blob)
        {
            // The mapped buffer stays open until the method returns, covering every await in the
            // loop, because the FlatBuffers part and trimesh views read from it.
            using var buffer = await blob.ReadMapped(Outcrop.GetRootAsOutcrop);
            var data = buffer.Root;

            var vertices = new List<Vector3>();
            var tris = new List<int>();
            var textures = new Dictionary<IHash, Texture2D>();
            
            for (int i = 0; i < data.TrimeshesLength; i++)
            {
                var part = data.Trimeshes(i).Value;
                var trimesh = part.Trimesh.Value;
                // A texture type of Hash.NONE marks an untextured part; otherwise the stored
                // SHA-256 bytes become the key for finding the image blob.
                var textureHash = part.TextureType == Hash.NONE ? null
                                : HashFactory.Default.FromSha256Bytes(part.TextureAsSha256Hash().UnPack().Data);
                var color = part.Color.ToUnityColor();

                // The loop index i keys the part here and again in Texture2Ds, which keeps
                // geometry and texture paired per part.
                surface.AddTrimeshPart(i, trimesh.GetVerticesAs<Vector3>(), trimesh.GetTrisBytes(), part.GetUvsAs<global::Unity.Mathematics.float2>(), color);

                if (textureHash is null)
                    continue;

                // A hash already loaded in this read reuses its Texture2D. A hash that failed to
                // resolve is not stored, so it is looked up again for the next part that names it.
                if (!textures.TryGetValue(textureHash, out var texture))
                {
                    // With no parent, or when the hash does not resolve to a blob, the part is
                    // left without a texture.
                    var textureObject = blob.Parent?.Find(textureHash);
                    var textureAccessor = textureObject is IRepositoryBlob textureBlob ? new RepositoryObjectAccessor(textureBlob) : null;
                    if (textureAccessor is null)
                        continue;
                    texture = await CreateTexture2D(textureAccessor);
                    textures[textureHash] = texture;
                }

                surface.Texture2Ds[i] = texture;
            }

            surface.Trimesh.Set(vertices, tris);
            return Representation.TRIMESH;
        }

        /// <summary>
        /// Finds the entity sibling, then the first child tree named "textures" under the entity's
        /// parent, and yields its blobs matching image/jpeg; a missing entity, parent or tree
        /// yields nothing.
        /// </summary>
        private IEnumerable<IRepositoryBlob> GetTextureBlobs(IRepositoryBlob root)
        {
            var entity = root.FindSibling<EntityT>();
            var textureTree = entity?.Parent?.Children.OfType<IRepositoryTree>().FirstOrDefault(x => x.Name == "textures");
            if (textureTree is null)
                yield break;

            var textureBlobs = textureTree.FindAll("image/jpeg");
            
            foreach (var blob in textureBlobs)
                yield return blob;
        }

        #endregion

        #region Private methods

        private async Task<Texture2D> CreateTexture2D(RepositoryObjectAccessor accessor)
        {
            var bytes = await GetBytesFromAccessor(accessor);
            var texture = await TextureService.AsyncImageLoaderLoad(bytes);
            TextureService.SetDefaultTextureFiltering(texture);
            return texture;
        }

        /// <summary>
        /// A MemoryStream is turned into an array directly; any other stream is first drained into
        /// a new MemoryStream. Both streams are disposed on return.
        /// </summary>
        private async Task<byte[]> GetBytesFromAccessor(RepositoryObjectAccessor accessor)
        {
            using var stream = await accessor.ReadAsync();
            if (stream is MemoryStream ms)
                return ms.ToArray();

            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return copy.ToArray();
        }

        #endregion
    }
}
