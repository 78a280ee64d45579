using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Processing;
using Talneto.LanraTix.Data.Repository;

namespace Talneto.LanraTix.Client.Data.Repository
{
    public static class RepositoryExtensions
    {
        /// <summary>A missing hash (NONE) gives the empty hash.</summary>
        public static IHash ToHash(this HashUnion hash) =>
            HashFactory.Default.FromSha256Bytes(hash?.AsSha256Hash()?.Data ?? (IEnumerable<byte>)new byte[32]);

        public static HashUnion ToHashUnion(this IHash hash) => HashUnion.FromSha256Hash(new Sha256HashT { Data = hash.Bytes.ToList() });

        public static IRepositoryCommit ToCommit(this CommitObject commit) => new RepositoryCommit(commit.Hash, commit.Model);

        /// <summary>The blobs of T's content type anywhere below the tree; none for a null tree.</summary>
        public static IEnumerable<IRepositoryBlob> FindAll<T>(this IRepositoryTree tree) => tree.FindAll(DataMapping.Default[typeof(T)].ContentType);

        public static IEnumerable<IRepositoryBlob> FindAll(this IRepositoryTree tree, string contentType)
        {
            foreach (var child in tree?.Children ?? Array.Empty<IRepositoryObject>())
            {
                if (child is IRepositoryBlob blob && string.Equals(blob.ContentType, contentType, StringComparison.OrdinalIgnoreCase))
                    yield return blob;
                else if (child is IRepositoryTree subTree)
                    foreach (var found in subTree.FindAll(contentType))
                        yield return found;
            }
        }

        public static async Task<byte[]> ReadBytesAsync(this IRepositoryBlob blob)
        {
            await using var stream = await blob.ReadAsync();
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return copy.ToArray();
        }

        /// <summary>A builder holding the tree's blobs as they stand, to change and build into a new tree.</summary>
        public static IRepositoryTreeBuilder ToBuilder(this IRepositoryTree tree) => TreeBuilder.From(tree);
    }
}
