using System.Runtime;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    public static class ApplicationServices
    {
        #region Public Methods

        /// <summary>
        /// Runs command registration only. The services it uses must already be in
        /// ServiceContainer.
        /// </summary>
        public static void SetupServices()
        {
            // Need to do this post loading
            PostSetupServices();
        }

        /// <summary>
        /// Executes Services that are dependent on other services
        /// </summary>
        static void PostSetupServices()
        {
            // Handlers are registered before serializers. Both must be done before any command is
            // sent or received.
            ApplicationCommandRegistration.RegisterCommands();
            ApplicationCommandRegistration.RegisterCommandSerializers();
        }
        
        /// <summary>
        /// Cleanup memory
        /// </summary>
        public static void CleanUpMemory()
        {
            // UnloadUnusedAssets runs asynchronously, so assets it frees may not be gone when the
            // collections below run.
            Resources.UnloadUnusedAssets();
            // CompactOnce applies only to the next full blocking collection and then reverts to
            // the default.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // The first collection queues finalizers, and running them can release further
            // objects. This second pass reclaims those objects.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// On signout, load sign in / login flow
        /// </summary>
        public static void OnSignOut()
        {
            // This assumes build index 0 is the sign-in scene. A single-mode load replaces every
            // open scene.
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Awaiting an AsyncOperation relies on the awaiter from AsyncExtensions. The scene at build
        /// index 1, when it can be unloaded, is unloaded before index 0 loads.
        /// </summary>
        public static async Task OnSignOutAsync()
        {
            var unloadOperation = SceneManager.UnloadSceneAsync(1);
            if (unloadOperation != null)
            {
                await unloadOperation;
            }
            await SceneManager.LoadSceneAsync(0);
        }

        #endregion
    }
}
