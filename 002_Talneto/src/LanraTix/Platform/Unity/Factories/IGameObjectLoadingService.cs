using System;
using System.Threading;
using System.Threading.Tasks;

using Talneto.LanraTix.Platform.Unity.Controllers;

using JetBrains.Annotations;

using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Factories
{
    /// <summary>
    /// Handles loading game objects in a staggered way.
    /// </summary>
    public interface IGameObjectLoadingService
    {
        /// <summary>
        /// The token applies to work queued afterwards, so set it before queueing.
        /// </summary>
        void SetCancellationToken(CancellationToken token);

        /// <summary>
        /// The callback is passed by ref, so the implementation can change the caller's delegate.
        /// It is raised when the staggered spawn finishes.
        /// </summary>
        void CreateGameObjectLazy(IItemViewModel viewModel, ref Action<GameObject> OnObjectSpawned,
            GameObject parent = null);

        /// <summary>
        /// Queues a load function to run later instead of running it now.
        /// </summary>
        void AddToLoadQueue<T>(Func<T> LoadObject);

        /// <summary>
        /// Drops queued work that has not started. Callbacks for those items will not fire.
        /// </summary>
        void CancelAllQueued();

        /// <summary>
        /// Adds to load queue, wait for the load callback, then returns a gameObject.
        /// </summary>
        public Task<GameObject> CreateLoaderGameObjectLazy([NotNull] Func<GameObject> SpawnFunction);
    }
}
