using System;
using System.IO;
using System.Linq;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.Core.Sketch;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine.SceneManagement;
using Xunit;
using Scenes = Player.Scenes;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class SketchTests
    {
        [Fact]
        public void AHorizonStrokeEntersTheSketchSavingSketchBinStopsOnNet10AndViewInAROpensTheSketchProject()
        {
            using var app = new ARApp();
            app.SignedInAtProjectTypeSelection();
            Find<UIProjectTypeSelection>().btnSketch.GetActive().onClick.Invoke();
            Until(() => Find<SketchManager>() != null && Find<ARSketchPanel>() != null, "the sketch scene");
            EngineLoop.RunFrame();

            var panel = Find<ARSketchPanel>();
            panel.SetSketchMode("Horizon");
            Assert.Equal(SKETCHMODE.HORIZON, Find<SketchManager>().SketchMode);
            Assert.NotEqual(Color.white, panel.HorizonButton.GetComponent<Image>().color);

            // One stroke across the screen: press, drag, release.
            var mouse = InputSystem.AddDevice<Mouse>();
            foreach (var (x, buttons) in new[] { (600f, 1), (900f, 1), (1200f, 1), (1200f, 0) })
            {
                InputSystem.QueueStateEvent(mouse, new MouseState { position = new Vector2(x, 540), buttons = (ushort)buttons });
                EngineLoop.RunFrame();
            }
            InputSystem.RemoveDevice(mouse);
            var horizon = Assert.Single(SketchModel.Instance.Horizons);
            Assert.Equal("Horizon1", horizon.Name);

            // The model is saved with BinaryFormatter, which .NET 10 no longer runs: sketch.bin is not written.
            Assert.Throws<PlatformNotSupportedException>(() => SketchModel.Instance.OnSave());
            Assert.Equal(0, new FileInfo(Path.Combine(Application.persistentDataPath, "sketch.bin")).Length);

            // "View in AR" opens the sketch as a project in the viewer.
            Find<UIARSketch>().viewInAR.onClick.Invoke();
            Until(() => SceneManager.GetSceneByName(Scenes.ARViewer).isLoaded && !SceneManager.GetSceneByName(Scenes.ARSketch).isLoaded, "the sketch in the viewer");
            var projects = ServiceContainer.Instance.GetService<IProjectService>();
            Assert.Equal(ProjectType.Sketch, projects.SelectedProject.ProjectType);
            Assert.Equal(IMPORTTYPE.SKETCH, projects.ImportType);
        }
    }
}
