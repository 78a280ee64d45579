/*
 * Tests the viewer's view controls panel on a placed cloud project. ViewerWithHorizon opens and
 * places the project, waits for the load and the control bar, imports one horizon through Import,
 * waits for its game object and opens the view controls panel from the bar. Import walks a
 * repository tree built from the given folders, pairs each blob with every processor that can
 * handle it, runs all those imports together and adds the resulting items to the project. The
 * tests cover vertical scaling, transparency, the horizon's meshes, the pan switch, the seismic
 * move button, the exaggeration limit, zoom and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AR.ARApp;
using GeologyRoom = Tests.Geology.GeologyRoom;

namespace Tests.AR
{
    public class ViewControlsTests
    {
        // A cloud project opened in the viewer and placed on the floor; its horizon imported as a pull imports it.
        internal static (IProjectService, ARViewControlsPanel, GameObject) ViewerWithHorizon(ARApp app)
        {
            app.OpenInViewer("Outcrop");
            PlaceOnFloor(new Vector3(0, -1, 1));
            var projects = ServiceContainer.Instance.GetService<IProjectService>();
            var bar = Find<ARControlPanel>();
            Until(() => projects.Loaded && bar.gameObject.activeSelf, "the project is loaded and the control bar shown");
            var horizon = Import(projects, GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000))).Single();
            // This local Shown hides ARApp.Shown; it finds the horizon's game object through its
            // view model and gives null until that object exists.
            GameObject Shown() => projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(horizon));
            Until(() => Shown() != null, "the horizon is shown");
            // The bar's buttons line up with its panels by index, so the button at the view
            // controls panel's index opens that panel.
            bar.PanelButtons[bar.Panels.FindIndex(p => p is ARViewControlsPanel)].onClick.Invoke();
            return (projects, Find<ARViewControlsPanel>(), Shown());
        }

        internal static IItem[] Import(IProjectService projects, params IRepositoryObject[] folders)
        {
            // The tree's root has an empty name and holds the given folders as its children.
            var context = new ProcessorContext(projects.Project, RepositoryTree.Create("", folders, new JsonSerializer()));
            var tasks = new List<ImportTask>();
            void Add(IProcessor processor, ProcessorContext at)
            {
                // Add recurses into subtrees with the context moved to each one, so nested blobs
                // are found; a blob no processor accepts makes no task, and a blob two processors
                // accept makes two.
                foreach (var child in at.Tree.Children)
                    if (child is IRepositoryBlob blob && processor.CanHandle(blob, at)) tasks.Add(new ImportTask(processor, blob, at));
                    else if (child is IRepositoryTree tree) Add(processor, at.With(tree));
            }
            foreach (var processor in new ProcessorService().Get()) Add(processor, context);
            // All import tasks run at once through GeologyRoom.Pump; each gives a list of items,
            // and these are flattened into one array.
            var items = GeologyRoom.Pump(async () => (await Task.WhenAll(tasks.Select(t => t.ImportAsync(new Progress<long>(), default)))).SelectMany(x => x).ToArray());
            // Items are added to the project only after every import has finished.
            projects.Project.AddRange(items);
            return items;
        }

        [Fact]
        public void ScaleUpExaggeratesTheOpenedProjectVerticallyAndTransparencyTurnsItsHorizonSeeThrough()
        {
            using var app = new ARApp();
            var (projects, panel, horizon) = ViewerWithHorizon(app);
            var collection = projects.ProjectCollection;
            var height = horizon.transform.lossyScale.y;

            panel.ScaleUpButton.onClick.Invoke();
            // One scale-up step sets the factor to 1.5, and the horizon's world height grows by
            // the same factor, checked to four places.
            Until(() => Math.Abs(collection.VerticalScaleFactor - 1.5f) < 1e-4f, "vertical exaggeration 1.5");
            Assert.Equal(height * 1.5f, horizon.transform.lossyScale.y, 4);

            panel.TransparencyButton.onClick.Invoke();
            var connection = horizon.GetComponent<HorizonViewModelConnection>();
            // Transparency is read from the horizon's view model through its connection component.
            Until(() => connection.ViewModel.Transparent, "the horizon is transparent");
        }

        [Fact]
        public void TheViewersHorizonGetsItsColliderAndOutlineMeshes()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewerWithHorizon(app);
            // At least one mesh handler must have a rendering mesh that it also uses for both the
            // collider and the outline.
            Until(() => horizon.GetComponentsInChildren<Talneto.LanraTix.Platform.Unity.Meshes.MeshHandler>().Any(h => h.MeshForRendering != null
                && h.MeshForCollider == h.MeshForRendering && h.MeshForOutline == h.MeshForRendering), "the horizon's collider and outline meshes");
        }

        // Pan is an on/off switch; a project without seismic disables moving it; vertical exaggeration above 100 is thrown
        // away; the bar's reset view returns the collection to its defaults.
        [Fact]
        public void PanSwitchesSeismicMoveNeedsSeismicExaggerationStopsBelow100AndResetRestores()
        {
            using var app = new ARApp();
            var (projects, panel, _) = ViewerWithHorizon(app);
            var control = ServiceContainer.Instance.GetService<IControl3DService>();
            Assert.Equal(Control3DMode.Pan, control.Mode);
            Assert.NotEqual(Color.white, panel.PanButton.GetComponent<Image>().color);
            panel.PanButton.onClick.Invoke();
            Assert.Equal(Control3DMode.None, control.Mode);
            Assert.Equal(Color.white, panel.PanButton.GetComponent<Image>().color);
            panel.PanButton.onClick.Invoke();
            Assert.Equal(Control3DMode.Pan, control.Mode);
            Until(() => !panel.MoveSeismicButton.interactable, "no seismic: moving it is disabled");

            var collection = projects.ProjectCollection.transform;
            // Each step multiplies y by 1.5, but steps 11 and 12 both end at 1.5^11 ≈ 86.5,
            // because a twelfth step would give 1.5^12 ≈ 129.7, which is above 100.
            for (var i = 1; i <= 12; i++)
            {
                panel.ScaleUpButton.onClick.Invoke();
                Until(() => Math.Abs(collection.localScale.y - Mathf.Pow(1.5f, Math.Min(i, 11))) < 1e-3f, "exaggeration step " + i);
            }
            panel.ZoomInButton.onClick.Invoke();
            // Zoom takes x from 1 to 1.2 and scales y by the same factor, so y ends at 1.5^11 ×
            // 1.2 ≈ 103.8, checked to two places; the limit of 100 doesn't stop zoom.
            Until(() => Math.Abs(collection.localScale.x - 1.2f) < 1e-4f, "zoomed in");
            Assert.Equal(Mathf.Pow(1.5f, 11) * 1.2f, collection.localScale.y, 2);

            Find<ARControlPanel>().OnResetView();
            // Reset view sets the collection's scale back to one on every axis.
            Assert.Equal(Vector3.one, collection.localScale);
        }
    }
}
