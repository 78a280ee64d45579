/*
 * Drives the sketch scene with a simulated mouse. Stroke queues mouse states that draw one line,
 * SketchPanel signs in and opens the sketch scene from the project type choice, and Click taps a
 * named button on the sketch panel. The first test draws a fault, a well and a horizon, and saves
 * them to sketch.bin in the persistent data path. It then loads them back into a new model, opens
 * the sketch in the viewer as a sketch project, and checks the built items and the redrawn line.
 * The second test covers a load with no file and checks that reset and undo are saved.
 */
using System.IO;
using System.Linq;
using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Talneto.LanraTix.Apps.GeologyApp.AR.UI;
using Talneto.LanraTix.Geology.AR.Sketch;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Sketch;
using Talneto.LanraTix.Platform.Core.Objects;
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
        // One stroke across the screen: press, drag, release.
        private static void Stroke(params float[] xs)
        {
            var mouse = InputSystem.AddDevice<Mouse>();
            // Each x becomes a pressed state (buttons 1), followed by a released state at the last
            // x (buttons 0), one frame each, all at y 540; Stroke(700, 800) queues presses at 700
            // and 800 and a release at 800.
            foreach (var (x, buttons) in xs.Select(x => (x, 1)).Append((xs.Last(), 0)))
            {
                InputSystem.QueueStateEvent(mouse, new MouseState { position = new Vector2(x, 540), buttons = (ushort)buttons });
                EngineLoop.RunFrame();
            }
            // Removing the device after each stroke means every stroke starts on a new mouse.
            InputSystem.RemoveDevice(mouse);
        }

        // The sketch scene after the project type choice's sketch button, and a click on one of its panel's buttons.
        private static ARSketchPanel SketchPanel(ARApp app)
        {
            app.SignedInAtProjectTypeSelection();
            Find<UIProjectTypeSelection>().btnSketch.GetActive().onClick.Invoke();
            Until(() => Find<SketchManager>() != null && Find<ARSketchPanel>() != null, "the sketch scene");
            // One more frame runs after both the manager and the panel exist before the panel is
            // returned.
            EngineLoop.RunFrame();
            return Find<ARSketchPanel>();
        }

        /// <summary>
        /// The button is looked up by name under the panel's transform; an unknown name gives a
        /// null Transform and GetComponent then throws.
        /// </summary>
        private static void Click(string button) => Find<ARSketchPanel>().transform.Find(button).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void DrawnLinesAreSavedLoadedAndShownInTheViewerAsHorizonFaultAndWell()
        {
            using var app = new ARApp();
            var panel = SketchPanel(app);
            Click("FaultButton");
            Stroke(700, 800);
            Click("WellButton");
            Stroke(1000, 1100);
            Click("HorizonButton");
            Assert.Equal(SKETCHMODE.HORIZON, Find<SketchManager>().SketchMode);
            // The selected mode's button is tinted rather than white.
            Assert.NotEqual(Color.white, panel.HorizonButton.GetComponent<Image>().color);
            Stroke(600, 900, 1200);
            Click("Save");
            var drawn = SketchModel.Instance;
            // Only the horizon stroke is checked here; the fault and the well are checked once the
            // viewer has loaded them.
            var nodes = Assert.Single(Assert.Single(drawn.Horizons).Lines).Nodes;
            Assert.Equal("Horizon1", drawn.Horizons[0].Name);
            Assert.True(new FileInfo(Path.Combine(Application.persistentDataPath, "sketch.bin")).Length > 0);
            Click("Load");
            // Load replaces SketchModel.Instance with a new object whose horizon nodes equal the
            // saved ones.
            Assert.NotSame(drawn, SketchModel.Instance);
            Assert.Equal(nodes, SketchModel.Instance.Horizons.Single().Lines.Single().Nodes);

            // "View in AR" opens the sketch as a project; placed, the viewer's import builds its items from sketch.bin.
            Find<UIARSketch>().viewInAR.onClick.Invoke();
            Until(() => SceneManager.GetSceneByName(Scenes.ARViewer).isLoaded && !SceneManager.GetSceneByName(Scenes.ARSketch).isLoaded, "the sketch in the viewer");
            var projects = ServiceContainer.Instance.GetService<IProjectService>();
            Assert.Equal(ProjectType.Sketch, projects.SelectedProject.ProjectType);
            Assert.Equal(IMPORTTYPE.SKETCH, projects.ImportType);
            PlaceOnFloor(new Vector3(0, -1, 1));
            Until(() => projects.Loaded, "the sketch project is loaded");
            var horizon = Assert.Single(projects.Project.FindItems<Horizon>());
            // The first vertex is the first node's x and y placed on x and z, at height 0.
            Assert.Equal(("Horizon1", new Vector3(nodes[0].x, 0, nodes[0].y)), (horizon.Name, horizon.Trimesh.Vertices.First()));
            // The horizon's mesh holds two vertices for each node.
            Assert.Equal(nodes.Count * 2, horizon.Trimesh.Vertices.Count());
            var items = new IItem[] { horizon, Assert.Single(projects.Project.FindItems<Fault>()), Assert.Single(projects.Project.FindItems<WellBore>()) };
            // The items count as shown in 3D only once each one's view model has a game object.
            Until(() => items.All(item => projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(item)) != null), "the sketch's items in 3D");

            // Back in the sketch scene, its line is drawn from the loaded model.
            ARGeologySceneNavigation.SetSceneNavigation(SceneNavigationStateEnum.Sketch);
            Until(() => Find<SketchManager>() != null, "the sketch scene again");
            var line = Find<SketchManager>().transform.Find("Horizon1").GetComponentInChildren<LineRenderer>();
            var points = new Vector3[line.positionCount];
            line.GetPositions(points);
            // The redrawn line's positions equal the saved nodes, point for point.
            Assert.Equal(nodes, points);
        }

        // Loading with no sketch.bin keeps the model in memory; reset and undo save at once, so a load reads their result, and
        // undo after a reset has nothing to take back.
        [Fact]
        public void LoadingWithoutSketchBinKeepsTheModelAndResetAndUndoAreSaved()
        {
            using var app = new ARApp();
            SketchPanel(app);
            var file = Path.Combine(Application.persistentDataPath, "sketch.bin");
            var model = SketchModel.Instance;
            Click("Load");
            // Before any save no sketch.bin exists, so Load keeps the very same model instance.
            Assert.False(File.Exists(file));
            Assert.Same(model, SketchModel.Instance);

            Click("Reset");
            Click("FaultButton");
            Stroke(600, 900, 1200);
            Assert.Equal("Fault1", Assert.Single(SketchModel.Instance.Faults).Name);
            Click("Undo");
            // A stroke reset away leaves nothing to undo.
            Stroke(600, 900);
            Click("Reset");
            Click("Undo");
            Click("Load");
            // The final load gives a new, empty model: the last reset and the undo after it were
            // saved, leaving no fault or horizon.
            Assert.NotSame(model, SketchModel.Instance);
            Assert.Equal((0, 0), (SketchModel.Instance.Faults.Count, SketchModel.Instance.Horizons.Count));
        }
    }
}
