using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudServer;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.AR
{
    // The AR front end as `--front ar` starts it, against the cloud stand-in on a free loopback port.
    public sealed class ARApp : IDisposable
    {
        public const string User = "ada@example.com";
        public readonly CloudHost Cloud = new CloudHost(User);
        public readonly string Url = Tests.WindowInput.StreamTests.FreeUrl();

        public ARApp(bool firstRun = false)
        {
            Cloud.Identity.AutoApprove = true;
            Run(() => Cloud.StartAsync(Url));
            Application.logMessageReceived += (m, st, t) => { if (t != LogType.Log) Console.WriteLine($"{t}: {m}"); };
            Startup.Start(Options.Parse(new[] { "--server", Url, "--data", Path.Combine(Path.GetTempPath(), "talneto-ar-" + Guid.NewGuid().ToString("N")), "--front", "ar" }));
            if (!firstRun)
            {
                PlayerPrefs.SetInt("TermsAccepted", 1);
                PlayerPrefs.SetInt("WelcomeShown", 1);
            }
        }

        public static void Run(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        public static GameObject Screen(string name) => UnityEngine.Object.FindObjectsOfType<ScreenLog>(true).First(s => s.name == name).gameObject;

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault();

        // Runs frames (with a little real time for the app's Task.Delay waits) until the condition holds.
        public static void Until(Func<bool> condition, string what, int frames = 900)
        {
            for (var i = 0; i < frames && !condition(); i++)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(2);
            }
            Assert.True(condition(), what);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Run(() => Cloud.StopAsync());
        }
    }
}
