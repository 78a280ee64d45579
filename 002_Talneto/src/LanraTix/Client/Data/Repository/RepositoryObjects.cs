/*
 * Defines the JSON documents of a content-addressed repository and the objects built from them.
 * Blobs and trees are identified by the hash of their bytes: a blob by its content, a tree by its
 * serialized, name-sorted entry list, so equal content always gives the same hash. Objects built
 * in memory keep their bytes until a commit stores them. Objects loaded from storage keep only a
 * hash and read content through the lazy storage. Building a tree sets the parent of each of its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Data.Net;

namespace Talneto.LanraTix.Client.Data.Repository
{
    /// <summary>Content types of the repository's own objects (documents hold no constants: the JSON mapper would write them).</summary>
    public static class ObjectContentTypes
    {
        /// <summary>
        /// An entry with this type is loaded as a subtree; every other content type becomes a blob.
        /// </summary>
        public const string Tree = "application/x-lanratix-tree+json";
        public const string Commit = "application/x-lanratix-commit+json";
    }

    /// <summary>JSON document of a tree: its entries sorted by name.</summary>
    public sealed class TreeModel
    {
        public TreeEntryModel[] Entries;
    }

    public sealed class TreeEntryModel
    {
        public string Name;
        public string Hash;
        public string ContentType;
        /// <summary>
        /// Create writes the blob's content length here and 0 for a subtree entry.
        /// </summary>
        public long Length;
    }

    /// <summary>JSON document of a commit; Parent is the empty hash for the first commit, Date is ISO 8601 UTC.</summary>
    public sealed class CommitModel
    {
        public string Tree;
        public string Parent;
        public string Author;
        public string Message;
        public string Date;
    }

    /// <summary>JSON document of the head reference.</summary>
    public sealed class RefModel
    {
        public string Hash;
    }

    /// <summary>A commit document read from a store, with the hash it is stored under.</summary>
    public sealed class CommitObject
    {
        public CommitObject(IHash hash, CommitModel model)
        {
            Hash = hash;
            Model = model;
        }

        public IHash Hash { get; }
        public CommitModel Model { get; }
    }

    internal sealed class HashReference : IRepositoryReference
    {
        public HashReference(IHash hash) => Hash = hash;
        public IHash Hash { get; }
    }

    internal sealed class RepositoryCommit : IRepositoryCommit
    {
        public RepositoryCommit(IHash hash, CommitModel model)
        {
            var hashes = HashFactory.Default;
            Hash = hash;
            // A null or empty parent or tree string becomes the empty hash, so a default
            // CommitModel gives a commit with an empty tree and no parent.
            Parent = new HashReference(string.IsNullOrEmpty(model.Parent) ? Empty.HashUnion.ToHash() : hashes.Parse(model.Parent));
            Tree = string.IsNullOrEmpty(model.Tree) ? Empty.HashUnion.ToHash() : hashes.Parse(model.Tree);
            Author = model.Author;
            Message = model.Message;
            // A missing or unparsable date gives default(DateTime) instead of throwing;
            // RoundtripKind keeps the UTC kind that the "O" format carries.
            DateTime = DateTime.TryParse(model.Date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : default;
        }

        public IHash Hash { get; }
        public IRepositoryReference Parent { get; }
        public IHash Tree { get; }
        public string Author { get; }
        public string Message { get; }
        public DateTime DateTime { get; }
    }

    /// <summary>A blob held in memory (built, not yet committed) or read through the repository's storage.</summary>
    internal sealed class RepositoryBlob : IRepositoryBlob
    {
        private readonly LazyStorage m_storage;

        public RepositoryBlob(string name, IHash hash, string contentType, long length, LazyStorage storage)
        {
            Name = name;
            Hash = hash;
            ContentType = contentType;
            ContentLength = length;
            m_storage = storage;
        }

        /// <summary>
        /// Hash and length come from the content itself, and no storage is set, so reads of this
        /// blob are served from memory.
        /// </summary>
        public RepositoryBlob(string name, string contentType, byte[] content)
            : this(name, HashFactory.Default.Compute(content), contentType, content.Length, null) => Content = content;

        public string Name { get; }
        public IHash Hash { get; }
        public IRepositoryTree Parent { get; internal set; }
        public string ContentType { get; }
        public long ContentLength { get; }
        /// <summary>
        /// Non-null only for blobs built in memory; a commit writes such blobs to disk and lists
        /// them for pushing.
        /// </summary>
        internal byte[] Content { get; }

        public Task<Stream> ReadAsync(CancellationToken token = default) =>
            Content != null ? Task.FromResult<Stream>(new MemoryStream(Content, false)) : m_storage.OpenAsync(Hash, token);

        /// <summary>
        /// Copies the ranges, in the given order, into one stream positioned at 0. To is treated as
        /// an exclusive end clamped to the content length. For a 30-byte blob, From 10 and To 50
        /// reads bytes 10 to 29, which is 20 bytes. A range starting past the end gives an empty
        /// piece.
        /// </summary>
        public async Task<Stream> ReadAsync(CancellationToken token, ContentRange[] contentRanges)
        {
            await using var stream = await ReadAsync(token);
            var result = new MemoryStream();
            foreach (var range in contentRanges)
            {
                stream.Seek(range.From, SeekOrigin.Begin);
                var buffer = new byte[Math.Max(0, Math.Min(range.To, ContentLength) - range.From)];
                await stream.ReadExactlyAsync(buffer, token);
                result.Write(buffer);
            }
            result.Position = 0;
            return result;
        }
    }

    internal sealed class RepositoryTree : IRepositoryTree
    {
        public RepositoryTree(string name, IHash hash, IReadOnlyList<IRepositoryObject> children, IJsonSerializer serializer, byte[] content = null)
        {
            Name = name;
            Hash = hash;
            Children = children;
            Serializer = serializer;
            Content = content;
            // The children's parents are set here, so a child placed in two trees points to the
            // tree built last.
            foreach (var child in children)
            {
                if (child is RepositoryBlob blob) blob.Parent = this;
                else if (child is RepositoryTree tree) tree.Parent = this;
            }
        }

        public string Name { get; }
        public IHash Hash { get; }
        public IRepositoryTree Parent { get; internal set; }
        public IReadOnlyList<IRepositoryObject> Children { get; }
        internal IJsonSerializer Serializer { get; }
        /// <summary>The serialized entry list of a tree built in memory, written on commit; null once stored.</summary>
        internal byte[] Content { get; }

        /// <summary>
        /// Depth-first search that checks each child before descending into it. It returns the
        /// first object with the hash, or null. Equal content shares a hash, so the match may be
        /// any one of several identical objects.
        /// </summary>
        public IRepositoryObject Find(IHash hash)
        {
            foreach (var child in Children)
            {
                if (child.Hash.Equals(hash)) return child;
                if (child is IRepositoryTree tree && tree.Find(hash) is { } found) return found;
            }
            return null;
        }

        /// <summary>The tree of these children (sorted by name), its hash from its JSON entry list; no children give the empty tree.</summary>
        internal static RepositoryTree Create(string name, IEnumerable<IRepositoryObject> children, IJsonSerializer serializer)
        {
            // Ordinal sorting makes the entry list, and so the tree hash, independent of the order
            // in which the children are given.
            var list = children.OrderBy(x => x.Name, StringComparer.Ordinal).ToList();
            // No children give the empty hash and no content, so nothing is stored for an empty
            // tree.
            if (list.Count == 0) return new RepositoryTree(name, Empty.HashUnion.ToHash(), list, serializer);
            var content = serializer.Serialize(new TreeModel
            {
                Entries = list.Select(x => new TreeEntryModel
                {
                    Name = x.Name,
                    Hash = x.Hash.ToString(),
                    ContentType = x is IRepositoryBlob blob ? blob.ContentType : ObjectContentTypes.Tree,
                    Length = x is IRepositoryBlob b ? b.ContentLength : 0
                }).ToArray()
            });
            return new RepositoryTree(name, HashFactory.Default.Compute(content), list, serializer, content);
        }
    }
}
