/*
 * Keeps a project's commit history on this device and syncs it with remote storage. A commit
 * writes new blob, tree and commit objects to disk, records them as pending and moves the local
 * head. A push uploads the pending objects in batches and then the head. A pull adopts the remote
 * head only when nothing is pending, then loads the head commit's tree. All object reads go
 * through the lazy storage, which fetches from remote whatever the disk lacks, so a pull brings
 * down tree objects while blobs wait until they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository.IO;
using Talneto.LanraTix.Client.Data.Repository.Net;
using Talneto.LanraTix.Data.Net;

namespace Talneto.LanraTix.Client.Data.Repository
{
    /// <summary>A project's repository on this device: commits are made locally, then pushed to the remote storage.</summary>
    public sealed class LocalRepository : IRepository
    {
        private readonly LazyStorage m_local;

        public LocalRepository(string id, LazyStorage local, RemoteStorage remote)
        {
            Id = id;
            m_local = local;
            Remote = remote;
        }

        public string Id { get; }
        public RemoteStorage Remote { get; }
        private IJsonSerializer Serializer => Remote.Serializer;
        private DiskFileSource Disk => m_local.Disk;
        /// <summary>
        /// Stands for an empty tree, a commit with no parent and a repository with no commits; a
        /// hash equal to it is never read from storage by this class.
        /// </summary>
        private static IHash EmptyHash => Empty.HashUnion.ToHash();

        public async Task PullAsync(IProgress<Progress> progress, CancellationToken token = default)
        {
            var head = await Remote.ReadHeadAsync();
            // The remote head replaces the local one only while no local commits wait for a push,
            // so unpushed local work keeps its head.
            if (head != null && Disk.ReadPending().Count == 0)
                Disk.WriteHead(head);
            token.ThrowIfCancellationRequested();
            // The trees come down with the pull; blobs when they are read.
            await GetTreeAsync((await GetHeadCommit()).Tree);
            // Progress is reported once, as complete, after the tree has loaded.
            progress?.Report(new Progress(1, 1));
        }

        public async Task<bool> PushAsync(IProgress<Progress> progress, CancellationToken token = default)
        {
            var pending = Disk.ReadPending();
            var head = Disk.ReadHead();
            try
            {
                var done = 0;
                // Objects are uploaded 32 at a time in pending order. With 70 pending objects, the
                // batches hold 32, 32 and 6, and progress reads 32/70, 64/70 and 70/70.
                foreach (var batch in pending.Chunk(32))
                {
                    await Remote.WriteManyAsync(batch.Select(x => (x.hash, new RepositoryContent(x.contentType, Disk.ReadAllBytes(x.hash)))), token);
                    progress?.Report(new Progress(done += batch.Length, pending.Count));
                }

                // The head is sent only after every object batch has been uploaded. With nothing
                // pending, the remote head is left alone.
                if (head != null && pending.Count > 0)
                    await Remote.WriteHeadAsync(head, token);
                // Pending is cleared only when every batch and the head have succeeded; a failure
                // leaves the list in place for the next push.
                Disk.ClearPending();
                return true;
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                // A failure without cancellation requested gives false; once cancellation is
                // requested, the exception reaches the caller instead.
                return false;
            }
        }

        public async Task<IRepositoryCommit> GetHeadCommit()
        {
            var head = Disk.ReadHead();
            // No head or the empty hash means there are no commits yet, so an empty commit is
            // returned without reading storage.
            if (head == null || head.Equals(EmptyHash))
                return new RepositoryCommit(EmptyHash, new CommitModel());
            var bytes = await m_local.ReadAllBytesAsync(head);
            return new RepositoryCommit(head, (CommitModel)Serializer.Deserialize(typeof(CommitModel), bytes));
        }

        public async Task<IRepositoryTree> GetTreeAsync(IHash hash) => await LoadTreeAsync(string.Empty, hash);

        /// <summary>
        /// Builds the tree graph recursively. An entry with the tree content type is loaded as a
        /// subtree; any other entry becomes a blob that reads its content through the lazy storage
        /// only when asked. Sibling entries load in parallel, and a null entry list counts as no
        /// children.
        /// </summary>
        private async Task<RepositoryTree> LoadTreeAsync(string name, IHash hash)
        {
            if (hash.Equals(EmptyHash))
                return new RepositoryTree(name, hash, Array.Empty<IRepositoryObject>(), Serializer);
            var model = (TreeModel)Serializer.Deserialize(typeof(TreeModel), await m_local.ReadAllBytesAsync(hash));
            var children = await Task.WhenAll((model.Entries ?? Array.Empty<TreeEntryModel>()).Select(async entry =>
            {
                var entryHash = HashFactory.Default.Parse(entry.Hash);
                return entry.ContentType == ObjectContentTypes.Tree
                    ? await LoadTreeAsync(entry.Name, entryHash)
                    : (IRepositoryObject)new RepositoryBlob(entry.Name, entryHash, entry.ContentType, entry.Length, m_local);
            }));
            return new RepositoryTree(name, hash, children, Serializer);
        }

        /// <summary>
        /// Children are stored first, the commit's own hash is added to pending last, and the head
        /// moves only after pending is recorded, so a push uploads children before the commit that
        /// names them. The commit hash covers its serialized bytes, including the UTC time in
        /// round-trip format, so two otherwise identical commits get different hashes.
        /// </summary>
        public Task<IRepositoryCommit> CommitAsync(IRepositoryCommit parent, string author, string message, IRepositoryTree tree)
        {
            var pending = new List<(IHash, string)>();
            Store(tree, pending);
            var model = new CommitModel
            {
                Tree = tree.Hash.ToString(),
                Parent = (parent?.Hash ?? EmptyHash).ToString(),
                Author = author,
                Message = message,
                Date = DateTime.UtcNow.ToString("O")
            };
            var bytes = Serializer.Serialize(model);
            var hash = HashFactory.Default.Compute(bytes);
            Disk.Write(hash, bytes);
            pending.Add((hash, ObjectContentTypes.Commit));
            Disk.AddPending(pending);
            Disk.WriteHead(hash);
            return Task.FromResult<IRepositoryCommit>(new RepositoryCommit(hash, model));
        }

        /// <summary>Writes the objects built in memory to disk and lists them for the next push.</summary>
        private void Store(IRepositoryObject item, List<(IHash, string)> pending)
        {
            switch (item)
            {
                // Only blobs built in memory, which carry content, and are not yet on disk are
                // written. Blobs loaded from storage have no content and are skipped.
                case RepositoryBlob { Content: { } content } blob when !Disk.Contains(blob.Hash):
                    Disk.Write(blob.Hash, content);
                    pending.Add((blob.Hash, blob.ContentType));
                    break;
                case RepositoryTree tree:
                    // A tree with no content (empty or loaded) or one already on disk is not
                    // written again, but its children are still visited below.
                    if (tree.Content != null && !Disk.Contains(tree.Hash))
                    {
                        Disk.Write(tree.Hash, tree.Content);
                        pending.Add((tree.Hash, ObjectContentTypes.Tree));
                    }
                    foreach (var child in tree.Children) Store(child, pending);
                    break;
            }
        }

        /// <summary>
        /// Holds no resources of its own, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
