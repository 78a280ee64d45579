using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Tests.Collab;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Xunit;

namespace Tests.Windows
{
    public class InfoPointTests
    {
        // A geo target of the project, its model 2 m ahead of the user's view with a collider the view ray meets.
        internal static GameObject Target(CollabApp app)
        {
            var projects = app.Resolve<IProjectService>();
            var item = new GeoTarget(new ItemId("target")) { Name = "Target", Shape = new GeoTargetPoint() };
            projects.Project.Add(item);
            GameObject go = null;
            Assert.True(CollabApp.Pump(() => projects.ProjectViewModel.GetViewModel(item) is { } vm && (go = projects.GameObjectLookUp.GetGameObjectWithViewModel(vm)) != null
                && go.GetComponent<MeshCollider>().sharedMesh != null));
            var camera = Camera.main.transform;
            go.transform.position = camera.position + camera.forward * 2;
            go.transform.localScale = Vector3.one * 0.01f;
            return go;
        }

        // A left click of the mouse, pressed for one frame and released.
        internal static void Click()
        {
            var mouse = InputSystem.devices.OfType<Mouse>().First(d => d.GetType() == typeof(Mouse));
            InputSystem.QueueStateEvent(mouse, new MouseState { buttons = 1 });
            EngineLoop.RunFrame();
            InputSystem.QueueStateEvent(mouse, new MouseState());
            EngineLoop.RunFrame();
        }

        // An added content comes back through the command bus as the point's file references, which reload (clear and refill) its content.
        static System.Func<bool> Reloaded(InformationPointViewModelConnection point)
        {
            var reloads = 0;
            point.ViewModel.FileContent.CollectionChanged += (_, e) => reloads += e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset ? 1 : 0;
            return () => reloads > 0;
        }

        [Fact]
        public void TheToolsClickPlacesAPointWhosePanelEditsItsTextAndAddsAnAttachment()
        {
            using var room = new WindowsRoom(("outcrop.png", "image/png", System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=")));
            var attachment = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single();
            var target = Target(room.App);
            CollabApp.Find<Button>("PlacementButton").onClick.Invoke();
            Click();
            InformationPointViewModelConnection point = null;
            Assert.True(CollabApp.Pump(() => (point = Object.FindObjectsOfType<InformationPointViewModelConnection>(true).FirstOrDefault())?.ViewModel != null));
            Assert.Equal("target", point.ViewModel.OwnerItemId);
            // Pinned where the view ray met the model's near face.
            Assert.True(CollabApp.Pump(() => Vector3.Distance(point.transform.position, target.transform.position - Camera.main.transform.forward * 0.2f) < 0.01f));

            var panel = point.GetComponentInChildren<InformationPointPanelMRTK>(true);
            // The point's first text came from the room: the user's own edits count once its ownership time is over.
            Assert.True(CollabApp.Pump(() => panel.IsTextOwner()));
            panel.GetComponentInChildren<TMP_InputField>(true).text = "Fault contact";
            Assert.True(CollabApp.Pump(() => point.ViewModel.TextContent == "Fault contact"));
            panel.transform.Find("UIPanel/TimelineFiles").GetComponent<Button>().onClick.Invoke();
            var files = Object.FindObjectOfType<InformationPointTimelineFilesPanel>();
            Assert.Same(point, files.Target);
            // The files panel's button of the attachment links it to the point, whose panel lists it.
            InfoPointContentItemPanel button = null;
            Assert.True(CollabApp.Pump(() => (button = files.GetComponentInChildren<InfoPointContentItemPanel>()) != null));
            Assert.Equal("outcrop.png", button.text.text);
            var reloaded = Reloaded(point);
            button.ContentButton.onClick.Invoke();
            Assert.True(CollabApp.Pump(() => reloaded() && point.ViewModel.FileContent.Count == 1 && point.Behaviour.m_contentReferences.Count == 1));
            Assert.Equal("Timeline:" + attachment.Id, point.ViewModel.FileContent[0]);
            Assert.True(CollabApp.Pump(() => !panel.IsOnlyLabelContent));
            var listed = panel.GetComponent<InformationPointPanelContentControllerMRTK>().ContentParent;
            Assert.True(CollabApp.Pump(() => listed.childCount == 1));
            Assert.Equal("outcrop.png", listed.GetComponentInChildren<InfoPointContentItemPanel>(true).text.text);
        }

        [Fact]
        public void AClickOnNothingPlacesNoPointAndALabelOnlyPointShowsItsLabelUntilItHoldsAnAttachment()
        {
            using var room = new WindowsRoom(("outcrop.png", "image/png", System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAAEUlEQVR4nGP4z8DwHwSBJAMAPfQF+zr9uSgAAAAASUVORK5CYII=")));
            var attachment = room.Resolve<IProjectContentService>().GetCloudItemList().Values.Single();
            var points = Talneto.LanraTix.Platform.Core.Services.ServiceContainer.Instance.GetService<Talneto.LanraTix.Platform.Core.Services.IInformationPointService>();
            CollabApp.Find<Button>("PlacementButton").onClick.Invoke();
            Click();
            Target(room.App);
            Click();
            InformationPointViewModelConnection point = null;
            Assert.True(CollabApp.Pump(() => (point = Object.FindObjectsOfType<InformationPointViewModelConnection>(true).FirstOrDefault())?.ViewModel != null));
            Assert.Single(points.AllInfoViewModels);

            // A label-only text from the room shows as the point's label; the panel's text field holds what is left, nothing.
            var panel = point.GetComponentInChildren<InformationPointPanelMRTK>(true);
            point.Behaviour.OnConnectionTextChanged("<label>Top seal</label>");
            var label = panel.transform.Find("labelText").GetComponent<TextMeshProUGUI>();
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal("Top seal", label.text);
            Assert.Equal("", panel.GetComponentInChildren<TMP_InputField>(true).text);
            Assert.Equal("<label>Top seal</label>", point.Behaviour.TextContent);
            Assert.True(panel.IsOnlyLabelContent);
            // Typed right after the room's edit, the user's text is not taken.
            panel.GetComponentInChildren<TMP_InputField>(true).text = "Mine";
            Assert.Equal("<label>Top seal</label>", point.Behaviour.TextContent);

            var reference = new TimelineContentReference(attachment.Id);
            var reloaded = Reloaded(point);
            point.AddContent(reference);
            Assert.True(CollabApp.Pump(() => reloaded() && point.ViewModel.FileContent.Count == 1 && !panel.IsOnlyLabelContent && point.GetIndex(reference) == 0));
            point.RemoveContent(reference);
            Assert.True(CollabApp.Pump(() => point.ViewModel.FileContent.Count == 0 && panel.IsOnlyLabelContent && point.GetIndex(reference) == -1));

            // A text from the room that holds more than a label: the point hides its label and shows its pointer.
            point.Behaviour.OnConnectionTextChanged("Fault contact");
            Assert.False(point.transform.Find("Label").gameObject.activeSelf);
            Assert.True(point.transform.Find("Pointer").gameObject.activeSelf);
        }
    }
}
