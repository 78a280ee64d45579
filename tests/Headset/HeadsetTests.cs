using System;
using System.IO;
using System.Linq;
using Player;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Tests.Headset
{
    // The headset front end started as the player starts it (its cloud server unreachable: these jobs need none), then
    // driven as a user would: buttons clicked, the system mouse and keyboard moved and pressed.
    public class HeadsetTests
    {
        internal static void Start(params string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "talneto-headset-" + Guid.NewGuid().ToString("N"));
            Startup.Start(Options.Parse(new[] { "--server", Tests.WindowInput.StreamTests.FreeUrl(), "--data", data }.Concat(args).ToArray()));
            Frames(3);
        }

        internal static void Frames(int n) { for (var i = 0; i < n; i++) EngineLoop.RunFrame(); }

        internal static void Until(Func<bool> condition, int frames = 300)
        {
            for (var i = 0; i < frames && !condition(); i++) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(2); }
            Assert.True(condition());
        }

        internal static DiContainer Container => UnityEngine.Object.FindObjectsOfType<SceneContext>().First(c => c.HasInstalled).Container;
        internal static T Resolve<T>() => Container.Resolve<T>();

        // A project model in place, as opening a project leaves it: its view model made and its collection (not spawned in
        // a network room, so kept inactive).
        internal static void OpenModel()
        {
            var projects = Resolve<IProjectService>();
            var collection = new GameObject("ProjectCollection");
            collection.SetActive(false);
            projects.ProjectCollection = collection.AddComponent<ProjectCollection>();
            projects.SelectedProject = new ProjectModel { Id = "demo", Name = "Demo" };
            projects.CreateProject();
            Frames(2);
        }
        internal static GameObject Find(string name) => UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;
        internal static void Click(string name) => Find(name).GetComponentInChildren<Button>(true).onClick.Invoke();

        internal static void Mouse(Vector2 position, int buttons = 0)
        {
            InputSystem.QueueStateEvent(InputSystem.devices.OfType<Mouse>().First(d => d.GetType() == typeof(Mouse)), new MouseState { position = position, buttons = (ushort)buttons });
            EngineLoop.RunFrame();
        }

        [Fact]
        public void TheHandAndScreenMenusOpenAndCloseTheProjectExplorerPanel()
        {
            try
            {
                Start();
                OpenModel();
                var panels = Resolve<IMenuPanelsService>();
                Assert.False(Find("Left").activeSelf || Find("Right").activeSelf);
                Assert.True(Find("HandPanel").activeSelf);

                Click("ProjectExplorerButton");
                Until(() => Find("ProjectExplorerPanel").GetComponent<CanvasGroup>().alpha == 1f);
                Assert.Equal(MenuPanelState.Open, panels.GetPanelState(MenuPanelType.ProjectExplorer));
                Assert.True(Find("ProjectExplorerButton").GetComponentInChildren<ToggleButtonHelper>().IsToggledOn);
                Assert.Equal(new Vector3(0, 0, 0.8f), Find("ProjectExplorer").transform.position);

                Click("OpenMenu");
                Assert.True(Find("ScreenButtons").activeSelf);
                Click("ScreenProjectExplorerButton");
                Until(() => !Find("ProjectExplorerPanel").activeSelf);
                Assert.Equal(MenuPanelState.Closed, panels.GetPanelState(MenuPanelType.ProjectExplorer));
            }
            finally { EngineLoop.Reset(); }
        }
    }
}
