// The repository of a project on the cloud, as this client speaks to it. REST paths under
// {server}/api/v3/Repository/{projectId}/ (RemoteStorageSettings builds the URI; RepositoryUnityClient sends the requests):
//   GET  refs/head       -> {"Hash":"<hex>"}: the head commit; an empty body (or 404) while nothing was pushed
//   POST refs/head       <- {"Hash":"<hex>"} (application/json): moves the head
//   GET  objects/{hash}  -> the object's bytes with its content type (404: not stored)
//   POST objects         <- multipart/form-data, one part per object: field "files", file name = hash, body = the bytes
// Objects are blobs (any content type), trees (application/x-lanratix-tree+json, TreeModel) and commits
// (application/x-lanratix-commit+json, CommitModel); a hash is the lower-case hex SHA-256 of the object's bytes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Data.Net;
using Talneto.LanraTix.Data.Repository;

namespace Talneto.LanraTix.Client.Data.Repository.Net
{
    public sealed class RemoteStorage
    {
        private readonly IRemoteStorageSettings m_settings;
        private readonly IRepositoryClient m_client;

        public RemoteStorage(IRemoteStorageSettings settings, IRepositoryClient client, IJsonSerializer serializer)
        {
            m_settings = settings;
            m_client = client;
            Serializer = serializer;
        }

        public IJsonSerializer Serializer { get; }

        public Task<RepositoryContent> ReadAsync(IHash hash) => m_client.ReadAsync(m_settings.GetUri($"objects/{hash}", StorageMode.Read));

        public async Task<CommitObject> ReadCommitAsync(HashUnion hash)
        {
            var key = hash.ToHash();
            var bytes = await (await ReadAsync(key)).ReadAsByteArrayAsync();
            return new CommitObject(key, (CommitModel)Serializer.Deserialize(typeof(CommitModel), bytes));
        }

        /// <summary>Null while nothing was pushed.</summary>
        public async Task<IHash> ReadHeadAsync()
        {
            var bytes = await (await m_client.ReadAsync(m_settings.GetUri("refs/head", StorageMode.Read))).ReadAsByteArrayAsync();
            var head = bytes.Length == 0 ? null : (RefModel)Serializer.Deserialize(typeof(RefModel), bytes);
            return string.IsNullOrEmpty(head?.Hash) ? null : HashFactory.Default.Parse(head.Hash);
        }

        public Task WriteHeadAsync(IHash hash, CancellationToken token) =>
            m_client.WriteAsync(m_settings.GetUri("refs/head", StorageMode.Write),
                new RepositoryContent("application/json", Serializer.Serialize(new RefModel { Hash = hash.ToString() })), token);

        public Task WriteManyAsync(IEnumerable<(IHash hash, RepositoryContent content)> objects, CancellationToken token) =>
            m_client.WriteManyAsync(m_settings.GetUri("objects", StorageMode.Write), objects.Select(x => (x.hash.ToHashUnion(), x.content)), token);
    }
}
