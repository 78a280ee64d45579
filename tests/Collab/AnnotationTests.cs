/*
 * Tests adding, renaming, listing, toggling and deleting annotation notes in a project that a
 * fresh CollabApp opens for each test. The tests act as the user would, by invoking button
 * handlers and setting UI fields directly. Because the app's changes land over later frames, each
 * test then pumps frames until the project's items, the list rows and the pins catch up.
 * NoteOnTarget prepares a geo target and records where the click hit. AddNote does the clicks and
 * the add-mode switch, and Answer confirms the dialog that AddNote opens.
 */
using System.Linq;
using Talneto.LanraTix.Platform.AR.Controls;
using Talneto.LanraTix.Platform.AR.Dialogs;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Connections;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using UnityEngine.InputSystem;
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
            // The app reuses one modal panel. Checking that it is open first means an answer is
            // never typed into a dialog that did not appear.
            var modal = ModalPanel.Instance();
            Assert.True(modal.ModalPanelObject.activeSelf);
            // A null answer leaves the pre-filled text as it stands, which is how AddNote accepts
            // the default title. Assigning text does not raise onEndEdit, so it is raised by hand,
            // as leaving the field would.
            if (text != null) { modal.Answer.text = text; modal.Answer.onEndEdit.Invoke(text); }
            modal.OkButton.onClick.Invoke();
            // Checking that OK closed the panel lets the next dialog in the same test start from a
            // closed panel.
            Assert.False(modal.ModalPanelObject.activeSelf);
        }

        // The user selects an object, switches the add mode on, clicks the object where the note goes and OKs the dialog.
        static (Annotation, Transform) AddNote(IProjectService projects, System.Action click, string title)
        {
            // The order matters. The first click selects the object so the add button applies to
            // it, and the second click, made in add mode, picks the note's spot.
            click();
            Find<Button>("AddAnnotation").onClick.Invoke();
            click();
            // The dialog opens with the caller's default title, for example "Note " for the sticky
            // note on the wall.
            Assert.Equal(title, ModalPanel.Instance().Answer.text);
            Answer(null);
            Annotation note = null;
            var list = Find<Transform>("AnnotationList");
            // The assignment inside the condition captures the note once the project holds it.
            // SingleOrDefault throws if a second Annotation appears, and the single list row is
            // the one GetChild(0) returns.
            Assert.True(Pump(() => (note = projects.Project.Items.OfType<Annotation>().SingleOrDefault()) != null && list.childCount == 1));
            return (note, list.GetChild(0));
        }

        // A note added with the mouse on a geo target, the pin object the room shows for it and the point that the click hit.
        static (Annotation, Transform, GameObject, Vector3) NoteOnTarget(CollabApp app, IProjectService projects)
        {
            Tests.Windows.InfoPointTests.Target(app);
            var hit = Vector3.zero;
            // Subscribing before the clicks means each click overwrites hit, so the value kept is
            // the position of the add-mode click that places the note.
            app.Resolve<ISelectHoverService>().OnObjectClicked += h => hit = h.Position;
            var (note, entry) = AddNote(projects, Tests.Windows.InfoPointTests.Click, "Note  on Target");
            GameObject pin = null;
            // The pin is looked up through the note's view model and only exists some frames after
            // the note does.
            Assert.True(Pump(() => (pin = projects.GameObjectLookUp.GetGameObjectWithViewModel(projects.ProjectViewModel.GetViewModel(note))) != null));
            return (note, entry, pin, hit);
        }

        [Fact]
        public void ANoteOnASelectedTargetPutsItsPinInTheRoom()
        {
            using var app = new CollabApp();
            var projects = app.OpenProject("Outcrop");
            var (note, _, pin, hit) = NoteOnTarget(app, projects);
            var viewModel = projects.ProjectViewModel.GetViewModel(note);
            Assert.Same(viewModel, pin.GetComponent<AnnotationViewModelConnection>().ViewModel);
            Assert.Equal(Vector3.one, pin.GetComponent<FixedScale>().FixScale);
            // Placed in the project's room, at the note's location.
            Assert.True(Pump(() => pin.activeInHierarchy && pin.transform.IsChildOf(projects.ProjectCollection.transform)));
            // The local position inside the room equals the view model's Location, and the world
            // position must lie within 0.001 units of the click hit.
            Assert.Equal(viewModel.Location, pin.transform.localPosition);
            Assert.True(Vector3.Distance(hit, pin.transform.position) < 1e-3f, $"pin at {pin.transform.position}, click hit {hit}");
        }

        [Fact]
        public void ANoteRowsEditButtonRenamesTheNoteAndItsDeleteButtonDeletesIt()
        {
            using var app = new CollabApp();
            var projects = app.OpenProject("Outcrop");
            var (note, entry, pin, _) = NoteOnTarget(app, projects);
            entry.Find("Edit").GetComponent<Button>().onClick.Invoke();
            Answer("Fault contact");
            Assert.True(Pump(() => note.Name == "Fault contact" && entry.GetComponentInChildren<Text>().text == "Fault contact"));
            entry.Find("Delete").GetComponent<Button>().onClick.Invoke();
            // Unity's overloaded == makes destroyed objects equal null, so this holds once the row
            // and the pin are both destroyed.
            Assert.True(Pump(() => entry == null && pin == null && !projects.Project.Items.OfType<Annotation>().Any()));
        }

        [Fact]
        public void AStickyNoteIsCreatedOnAClickedSpotListedRenamedAndToggled()
        {
            using var app = new CollabApp();
            var projects = app.OpenProject("Outcrop");
            var wall = new GameObject("Wall").AddComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
            // A bare Selectable on a new object stands in for the clicked wall, and the hit is at
            // (1, 2, 3).
            var tap = new HitEventData(wall, wall.gameObject, new Vector3(1, 2, 3), null);
            var (note, entry) = AddNote(projects, () => app.Resolve<ISelectHoverService>().UserClickedObject(tap), "Note ");
            // Answer(null) confirmed the dialog unchanged, so the default title became the name.
            Assert.Equal("Note ", note.Name);

            entry.GetComponent<ItemEdit>().Edit();
            Assert.Equal("Note ", ModalPanel.Instance().Answer.text);
            Answer("Fault contact");
            Assert.True(Pump(() => note.Name == "Fault contact" && entry.GetComponentInChildren<Text>().text == "Fault contact"));
            // An empty name is sent as it is.
            entry.GetComponent<ItemEdit>().Edit();
            Answer("");
            // The empty answer reaches the note unchanged.
            Assert.True(Pump(() => note.Name == ""));

            var viewModel = entry.GetComponent<ItemToggle>().GameObjectViewModel;
            // Unticking the row's toggle hides the note through the same view model that
            // ItemToggle holds.
            entry.GetComponent<Toggle>().isOn = false;
            Assert.True(Pump(() => !viewModel.ActiveSelf));
        }

        [Fact]
        public void EnterAndEscapeAnswerOnlyTheDialogShown()
        {
            using var app = new CollabApp();
            var projects = app.OpenProject("Outcrop");
            NoteOnTarget(app, projects);
            void Press(Key key) { Tests.Headset.HeadsetTests.Keys(key); Tests.Headset.HeadsetTests.Keys(); }
            // The answered name dialog is closed: Enter creates no second note.
            Press(Key.Enter);
            // A Pump that runs out of time returns false, so this waits two seconds and passes
            // only if no second note appears.
            Assert.False(Pump(() => projects.Project.Items.OfType<Annotation>().Count() > 1, 2000));
            // A yes/no question shows neither OK nor Cancel, so Enter and Escape leave it open; Yes answers it.
            var answer = app.Resolve<IDialogPanelService>().ShowYesNoDialog("Reset the room?");
            Assert.True(Pump(() => ModalPanel.Instance().ModalPanelObject.activeSelf));
            Press(Key.Enter);
            Press(Key.Escape);
            Assert.True(ModalPanel.Instance().ModalPanelObject.activeSelf);
            ModalPanel.Instance().YesButton.onClick.Invoke();
            Assert.Equal(Result.YES, Await(answer));
            // Neither the earlier Enter press nor the yes/no dialog added a note.
            Assert.Single(projects.Project.Items.OfType<Annotation>());
        }
    }
}
