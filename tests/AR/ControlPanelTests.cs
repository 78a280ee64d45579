/*
 * Drives the AR control bar and its panels through the ARApp harness, tapping and toggling as a
 * user would. Most tests start from ViewControlsTests.ViewerWithHorizon and open panels with
 * OpenPanel. OpenPanel finds a panel's button by the panel's position in Panels. The tests check
 * that each bar button shows only its own panel and that the collaboration toggles flip the
 * session settings. Others check that the tools measure, show the legend and clip, and that taps
 * and explorer rows select items for the inspector. The rest cover the inspector's colour and
 * property rows, and the own player's laser and avatar.
 */
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.AR.Controls;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.AR.UiControls;
using Talneto.LanraTix.Platform.Core.Cloud;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.ClippingTool;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AR.ARApp;
using GeologyRoom = Tests.Geology.GeologyRoom;

namespace Tests.AR
{
    public class ControlPanelTests
    {
        [Fact]
        public void EachBarButtonOpensItsPanelAloneAndTheProfilePanelShowsTheAccount()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            var bar = Find<ARControlPanel>();
            // The view controls panel needs the placed, loaded project (ViewControlsTests).
            foreach (var i in new[] { 0, 2, 3, 4, 5, 6 })
            {
                bar.PanelButtons[i].onClick.Invoke();
                // After each click exactly one panel may be active, the one at the same index in
                // Panels, so each button also hides the panel opened before it.
                Assert.Equal(new[] { bar.Panels[i].name }, bar.Panels.Where(p => p.gameObject.activeSelf).Select(p => p.name));
            }
            // The profile panel's email text must equal ARApp's User.
            Assert.Equal(User, Find<ARProfilePanel>().EmailText.GetComponent<Text>().text);
            // Pressing the last bar button must leave every panel inactive.
            bar.PanelButtons[bar.Panels.Count - 1].onClick.Invoke();
            Assert.DoesNotContain(bar.Panels, p => p.gameObject.activeSelf);

            // The collaboration panel's toggles flip the session's settings.
            var panel = OpenPanel<ARCollaborationPanel>();
            var collaboration = ServiceContainer.Instance.GetService<ICollaborationService>();
            // The settings are listed in the same order as the toggles below (voice, laser, body,
            // faces for HeadToggle, names), so the element-wise comparison pairs each toggle with
            // its setting.
            bool[] Settings() => new[] { collaboration.VoiceEnabled, collaboration.LaserEnabled, collaboration.BodyEnabled, collaboration.FacesEnabled, collaboration.NamesEnabled };
            var before = Settings();
            foreach (var toggle in new[] { panel.VoiceToggle, panel.LaserToggle, panel.BodyToggle, panel.HeadToggle, panel.NamesToggle })
                toggle.GetComponent<Toggle>().isOn = !toggle.GetComponent<Toggle>().isOn;
            // Each setting must now be the opposite of its earlier value; a true voice setting,
            // for example, must now read false.
            Assert.Equal(before.Select(on => !on), Settings());
        }

        [Fact]
        public void TheToolsPanelsTogglesMeasureOnTheModelShowTheLegendAndClipIt()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewControlsTests.ViewerWithHorizon(app);
            var tools = OpenPanel<ARToolsPanel>();

            // Two taps on the horizon measure between them.
            tools.MeasurementToggle.isOn = true;
            var measure = Find<MeasurementTool>();
            // Triangles 0 and 1 of the horizon mesh give the two measured points. Each tap is
            // preceded by EngineLoop.Run(40).
            foreach (var triangle in new[] { 0, 1 })
            {
                EngineLoop.Run(40);
                Tap(Tests.Headset.HeadsetTests.OnMesh(horizon, triangle));
            }
            // Both end points must be set and the distance canvas shown.
            Until(() => measure.StartPointSet && measure.EndPointSet && measure.DistanceCanvas.activeSelf, "a measured distance");

            tools.LegendToggle.isOn = true;
            Until(() => Find<ColorsetLegend>().gameObject.activeSelf, "the legend");

            // The shape is chosen by the index of the option whose text is "Cube". FindIndex gives
            // -1 when no option has that text.
            tools.ClippingShapeDropdown.value = tools.ClippingShapeDropdown.options.FindIndex(o => o.text == "Cube");
            tools.ClippingSideToggle.isOn = true;
            var clipping = ServiceContainer.Instance.GetService<IClippingToolService>();
            // The ClippingBox is searched for among inactive children too, so the check passes
            // only once it is active. The service's ClippingSide must also be on.
            Until(() => Find<ClippingToolHelper>().GetComponentInChildren<ClippingBox>(true).gameObject.activeSelf && clipping.ClippingSide, "the clipping box");
        }

        [Fact]
        public void ATapOnAnItemSelectsItForTheInspectorAndATapOnNothingClears()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewControlsTests.ViewerWithHorizon(app);
            var inspector = OpenPanel<ARInspectorManager>();
            var selection = ServiceContainer.Instance.GetService<ISelectHoverService>();
            // The tap lands on triangle 0 of the horizon's mesh.
            Tap(Tests.Headset.HeadsetTests.OnMesh(horizon, 0));
            // The selection must hold the horizon's own view model, reached through its
            // HorizonViewModelConnection.
            Until(() => selection.CurrentSelection != null && selection.CurrentSelection.TryGetViewModel(out IGameObjectViewModel chosen)
                && chosen == horizon.GetComponent<HorizonViewModelConnection>().ViewModel, "the tapped horizon is selected");
            // With an item selected, the inspector must have rows and hide its nothing-selected
            // text.
            Assert.True(inspector.Content.transform.childCount > 0 && !inspector.NothingSelectedText.activeSelf);

            // A spot in the empty air.
            Tap(Vector3.up * 100);
            // A point 100 units up must clear the selection, and the inspector must show its
            // nothing-selected text again.
            Until(() => selection.CurrentSelection == null && inspector.NothingSelectedText.activeSelf, "nothing is selected");
        }

        // The user holds the phone half a metre from the spot (the model stands at full scale) and taps it on the screen,
        // as a finger does (the engine stand-in's mouse).
        private static void Tap(Vector3 world) => Tests.Headset.HeadsetTests.ClickAt(world);

        // Opens the control bar's panel of type T with its button.
        private static T OpenPanel<T>() where T : ARPanelBase
        {
            var bar = Find<ARControlPanel>();
            // A panel type that is not in Panels gives the index -1, which the PanelButtons
            // indexer rejects.
            bar.PanelButtons[bar.Panels.FindIndex(p => p is T)].onClick.Invoke();
            return Find<T>();
        }

        // Opens the explorer from the control bar and chooses the category's row, then the item's row, as a user taps them.
        private static ItemToggle ChooseInExplorer(string category, string item)
        {
            var explorer = OpenPanel<ARExplorerPanel>();
            // Single throws when no row or more than one row has the name. Row(item) therefore
            // only succeeds after the category's click has listed its items.
            ItemToggle Row(string name) => explorer.ItemsViewContent.GetComponentsInChildren<ItemToggle>().Single(r => r.TheButton.GetComponentInChildren<Text>().text == name);
            Row(category).TheButton.GetComponent<Button>().onClick.Invoke();
            var row = Row(item);
            row.TheButton.GetComponent<Button>().onClick.Invoke();
            return row;
        }

        [Fact]
        public void TheExplorersRowSelectsItsItemAndItsToggleHidesIt()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewControlsTests.ViewerWithHorizon(app);
            var row = ChooseInExplorer("Horizons", "Top Reservoir");
            var selection = ServiceContainer.Instance.GetService<ISelectHoverService>();
            // The explorer click alone must set the selection to the horizon's view model and show
            // the row's selection indicator.
            Assert.True(selection.CurrentSelection.TryGetViewModel(out IGameObjectViewModel chosen) && chosen == horizon.GetComponent<HorizonViewModelConnection>().ViewModel);
            Assert.True(row.SelectionIndicator.activeSelf);

            // Turning the row's Toggle off must make the chosen view model report ActiveSelf
            // false.
            row.GetComponent<Toggle>().isOn = false;
            Until(() => !chosen.ActiveSelf, "the horizon is hidden");
        }

        [Fact]
        public void TheInspectorsColourRowOpensThePickerThatRecoloursTheItem()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewControlsTests.ViewerWithHorizon(app);
            ChooseInExplorer("Horizons", "Top Reservoir");
            // The colour row comes from the inspector's content, which shows the horizon chosen in
            // the explorer.
            var row = OpenPanel<ARInspectorManager>().Content.GetComponentInChildren<ARInspectorColorItemConfigHelper>();
            var picker = Find<ARControlPanel>().ColorPickerPanel.GetComponent<HSVPicker.ColorPicker>();
            // Clicking the row's label must show the control bar's ColorPickerPanel. A green
            // CurrentColor must then reach the horizon's view model.
            row.LabelInteractable.onClick.Invoke();
            Assert.True(picker.gameObject.activeInHierarchy);
            picker.CurrentColor = Color.green;
            Until(() => horizon.GetComponent<HorizonViewModelConnection>().ViewModel.Color == Color.green, "the horizon is green");

            // Switching panels hides the picker without an exception.
            using (var exceptions = new Tests.Shared.AppHarness.LoggedExceptions())
            {
                OpenPanel<ARExplorerPanel>();
                // Opening another panel must log no exceptions, and the picker must end up
                // inactive.
                Assert.Empty(exceptions.Logged);
            }
            Assert.False(picker.gameObject.activeSelf);
        }

        [Fact]
        public void TheViewerHasTheOwnPlayerWhoseLaserTheLaserSwitchShows()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            PlaceOnFloor(new Vector3(0, -1, 1));
            Until(() => Find<PhotonUser>() != null, "the own player");
            // The laser is the own player's LineRenderer, found among inactive children too. The
            // player must be the local one and its renderer starts disabled.
            var laser = Find<PhotonUser>().GetComponentInChildren<LineRenderer>(true);
            Assert.True(Find<PhotonUser>().photonView.IsMine);
            Assert.False(laser.enabled);

            OpenPanel<ARCollaborationPanel>().LaserToggle.GetComponent<Toggle>().isOn = true;
            // Turning on the collaboration panel's laser toggle must enable that renderer.
            Until(() => laser.enabled, "the laser is shown");
        }

        [Fact]
        public void TheOwnPlayerInTheViewerCarriesTheUsersAvatar()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            var account = ServiceContainer.Instance.GetService<ILanraTixCloudService>().Account;
            // The avatar code and body type are set through the account before the viewer is
            // placed on the floor.
            Run(async () => { await account.SetAvatarCode("abc123"); await account.SetAvatarBodyType("Female"); });
            PlaceOnFloor(new Vector3(0, -1, 1));
            // The null-conditional compares against null until a PhotonUser exists, so the
            // condition holds only once that player exists and has exactly one avatar child.
            Until(() => Find<PhotonUser>()?.AvatarContainer.childCount == 1, "the own player's avatar");
            var avatar = Find<PhotonUser>().AvatarContainer.GetChild(0).GetComponent<AvatarReferences>();
            Assert.True(avatar.IsUniqueAvatar);
            // A face mesh whose name starts with "abc123" ties the avatar to the code set above.
            Assert.StartsWith("abc123", avatar.FaceMesh.name);
        }

        [Fact]
        public void TheInspectorShowsTheChosenGridsRowsAndItsPropertyRowChoosesTheFacies()
        {
            using var app = new ARApp();
            var (projects, _, _) = ViewControlsTests.ViewerWithHorizon(app);
            // Imports a "Grids" folder holding grid g-1, named Reservoir and built with
            // GeologyRoom.SandAndShale(). Single requires exactly one imported item.
            var grid = ViewControlsTests.Import(projects, GeologyRoom.Folder("Grids", GeologyRoom.Grid("g-1", "Reservoir", GeologyRoom.SandAndShale()))).Single();
            var viewModel = (Grid3DViewModel)projects.ProjectViewModel.GetViewModel(grid);
            // The grid must have a game object before it can be chosen in the explorer under "3D
            // Grids".
            Until(() => projects.GameObjectLookUp.GetGameObjectWithViewModel(viewModel) != null, "the grid is shown");
            ChooseInExplorer("3D Grids", "Reservoir");

            var inspector = OpenPanel<ARInspectorManager>();
            Assert.True(inspector.Content.transform.childCount > 0 && !inspector.NothingSelectedText.activeSelf);
            // The property row is the only dropdown that offers "Facies". Setting it to that
            // option's index must change the grid's SelectedPropertyName.
            var property = inspector.Content.GetComponentsInChildren<ARInspectorDropdownItemConfigHelper>().Single(d => d.Dropdown.options.Any(o => o.text == "Facies"));
            property.Dropdown.value = property.Dropdown.options.FindIndex(o => o.text == "Facies");
            Until(() => viewModel.SelectedPropertyName == "Facies", "the grid shows the facies");
        }
    }
}
