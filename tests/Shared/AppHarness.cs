using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudServer;
using Photon.Pun;
using Player;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests.Shared
{
    // The app as the player starts it, against the cloud stand-in on a free loopback URL: frames pumped on this thread
    // (server calls made off it, since RunFrame installs the engine's SynchronizationContext here). Disposed, it leaves
    // Photon disconnected (the stand-in outlives the engine's reset), resets the engine and stops the server.
    public abstract class AppHarness : IDisposable
    {
        // The time limit of every wait (game time runs a fixed step a frame, so a loaded machine runs fewer frames a second).
        public const double Seconds = 20;
        public readonly string Url = Tests.WindowInput.StreamTests.FreeUrl();
        public readonly CloudHost Cloud;
        public DiContainer Container { get; protected set; }

        protected AppHarness(string user, Action<CloudHost> setup = null)
        {
            Cloud = new CloudHost(user);
            setup?.Invoke(Cloud);
            Run(() => Cloud.StartAsync(Url));
        }

        public static string DataFolder(string area) => Path.Combine(Path.GetTempPath(), "talneto-" + area + "-" + Guid.NewGuid().ToString("N"));

        public static void StartApp(string url, string data, params string[] args) =>
            Startup.Start(Options.Parse(new[] { "--server", url, "--data", data }.Concat(args).ToArray()));

        public T Resolve<T>() => Container.Resolve<T>();

        public static void Run(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        public static T Run<T>(Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();

        public static void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.RunFrame(); }

        // The exceptions the app logs from its making to its disposal.
        public sealed class LoggedExceptions : IDisposable
        {
            public readonly System.Collections.Generic.List<string> Logged = new();
            public LoggedExceptions() => Application.logMessageReceived += Log;
            private void Log(string message, string stack, LogType type) { if (type == LogType.Exception) lock (Logged) Logged.Add(message + stack); }
            public void Dispose() => Application.logMessageReceived -= Log;
        }

        // Frames, a millisecond apart (the app awaits real delays and runs command handlers on the thread pool), until the
        // condition holds or the time limit has passed.
        public static bool Until(Func<bool> condition, double seconds = Seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(1))
            {
                if (condition()) return true;
                EngineLoop.RunFrame();
            }
            return condition();
        }

        // Frames until the command handlers the app queued on the thread pool have run (no queued work for ten frames).
        public static bool Settled() { var idle = 0; return Until(() => (idle = ThreadPool.PendingWorkItemCount == 0 ? idle + 1 : 0) >= 10); }

        // Frames until the room's projects panel has checked its category tabs (the local demos' tab, checked last, shown)
        // and its lists have loaded: a list's load reloads the cloud's projects, which a project opened meanwhile looks up.
        public static bool ProjectListsLoaded() => Until(() =>
            UnityEngine.Object.FindObjectsOfType<ProjectCategoryToggle>().Any(t => t.name == "LocalDemos") &&
            UnityEngine.Object.FindObjectsOfType<ProjectsList>(true).All(list => !list.IsLoading));

        // Runs an async call of the app on the frame loop, pumping frames until it ends.
        public static void Await(Task task)
        {
            Assert.True(Until(() => task.IsCompleted));
            task.GetAwaiter().GetResult();
        }

        public static T Await<T>(Task<T> task)
        {
            Await((Task)task);
            return task.GetAwaiter().GetResult();
        }

        // The project explorer panel, opened with the hand menu's button.
        public static Transform OpenExplorer()
        {
            UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == "ProjectExplorerButton").GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
            var panel = UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == "ProjectExplorerPanel");
            Assert.True(Until(() => panel.gameObject.activeInHierarchy));
            return panel;
        }

        // The item selected as the user's click selects it (once its menu requester has started), and the context menu its
        // selection opens.
        public T SelectMenu<T>(Talneto.LanraTix.Platform.Unity.Selection.Selectable item) where T : Talneto.LanraTix.Platform.Systems.ContextMenus.ContextMenuBase
        {
            Assert.True(Until(() => item.ContextRequester != null));
            Frames(1);
            Resolve<Talneto.LanraTix.Platform.Unity.Selection.ISelectHoverService>().SetSelection(item);
            T menu = null;
            Assert.True(Until(() => (menu = item.ContextRequester?.ContextMenu as T) != null));
            return menu;
        }

        public virtual void Dispose()
        {
            PhotonNetwork.Disconnect();
            Until(() => !PhotonNetwork.IsConnected);
            EngineLoop.Reset();
            Run(() => Cloud.StopAsync());
        }
    }
}
