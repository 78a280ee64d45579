/*
 * Writes a content object and the head pointer to a project's remote storage on an in-process
 * cloud, then reads both back. Pump creates the Unity thread helper and runs engine frames until
 * each async call completes, and every step of the test goes through it. The empty head and the
 * empty body for an unknown hash are checked before anything is written. After that the object is
 * stored and the head is set to its hash.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Client.Data.Repository.Net;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Xunit;

namespace Tests.Projects
{
    public class RepositoryTests
    {
        internal static T Pump<T>(Func<Task<T>> work)
        {
            // The current synchronization context is saved and restored after the frames, whatever
            // the task's outcome, so the helper and frames leave it as they found it.
            var context = SynchronizationContext.Current;
            UnityThreadHelperService.GetOrCreate();
            var task = work();
            // Frames run for at most 20 seconds. An unfinished task then throws TimeoutException
            // instead of blocking in GetResult.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!task.IsCompleted && DateTime.UtcNow < end) EngineLoop.RunFrame();
            SynchronizationContext.SetSynchronizationContext(context);
            return task.IsCompleted ? task.GetAwaiter().GetResult() : throw new TimeoutException();
        }

        [Fact]
        public async Task PushesAnObjectAndItsHeadThenReadsThemBack()
        {
            var (server, connection) = await CloudProjectsTests.SignedIn();
            var project = await connection.Api.Projects.PutProjects(new CreateProjectModel { Name = "Outcrop" });
            var remote = new RemoteStorage(new RemoteStorageSettings(connection.Api, project),
                new RepositoryUnityClient(connection.Api), new JsonSerializer());
            // No head has been written yet, so it reads as null.
            Assert.Null(Pump(remote.ReadHeadAsync));

            var bytes = Encoding.UTF8.GetBytes("layer");
            var hash = HashFactory.Default.Compute(bytes);
            // Reading a hash that was never written still returns content, with an empty body
            // rather than an error.
            var missing = Pump(() => remote.ReadAsync(hash));
            Assert.Empty(Pump(missing.ReadAsByteArrayAsync));
            // The lambdas return 0 because Pump takes a Task with a result.
            Pump(async () => { await remote.WriteManyAsync(new[] { (hash, new RepositoryContent("text/plain", bytes)) }, default); return 0; });
            // The head is set to the hash of the object just written.
            Pump(async () => { await remote.WriteHeadAsync(hash, default); return 0; });

            Assert.Equal(hash, Pump(remote.ReadHeadAsync));
            var read = Pump(() => remote.ReadAsync(hash));
            Assert.Equal(bytes, Pump(read.ReadAsByteArrayAsync));
            await server.StopAsync();
        }
    }
}
