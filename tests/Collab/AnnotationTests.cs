using System.Linq;
using Talneto.LanraTix.Platform.AR.Controls;
using Talneto.LanraTix.Platform.AR.Dialogs;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Collab.CollabApp;

namespace Tests.Collab
{
    public class AnnotationTests
    {
        // The user types into the dialog's field, leaves it and presses OK.
        static void Answer(string text)
        {
            var modal = ModalPanel.Instance();
            Assert.True(modal.ModalPanelObject.activeSelf);
            if (text != null) { modal.Answer.text = text; modal.Answer.onEndEdit.Invoke(text); }
            modal.OkButton.onClick.Invoke();
            Assert.False(modal.ModalPanelObject.activeSelf);
        }

        [Fact]
        public void AStickyNoteIsCreatedOnAClickedSpotListedRenamedAndToggled()
        {
            using var app = new CollabApp();
            var projects = app.OpenProject("Outcrop");
            // The user selects an object, switches the add mode on and taps the object where the note goes.
            var wall = new GameObject("Wall").AddComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
            var tap = new HitEventData(wall, wall.gameObject, new Vector3(1, 2, 3), null);
            app.Resolve<ISelectHoverService>().UserClickedObject(tap);
            Find<Button>("AddAnnotation").onClick.Invoke();
            app.Resolve<ISelectHoverService>().UserClickedObject(tap);
            Assert.Equal("Note ", ModalPanel.Instance().Answer.text);
            Answer(null);

            Annotation note = null;
            var list = Find<Transform>("AnnotationList");
            Assert.True(Pump(() => (note = projects.Project.Items.OfType<Annotation>().SingleOrDefault()) != null && list.childCount == 1));
            Assert.Equal("Note ", note.Name);
            Assert.Equal(new Vector3(1, 2, 3).ConvertToTalneto(), note.Location);
            var entry = list.GetChild(0);

            entry.GetComponent<ItemEdit>().Edit();
            Assert.Equal("Note ", ModalPanel.Instance().Answer.text);
            Answer("Fault contact");
            Assert.True(Pump(() => note.Name == "Fault contact" && entry.GetComponentInChildren<Text>().text == "Fault contact"));
            // An empty name is sent as it is.
            entry.GetComponent<ItemEdit>().Edit();
            Answer("");
            Assert.True(Pump(() => note.Name == ""));

            var viewModel = entry.GetComponent<ItemToggle>().GameObjectViewModel;
            entry.GetComponent<Toggle>().isOn = false;
            Assert.True(Pump(() => !viewModel.ActiveSelf));
        }
    }
}
