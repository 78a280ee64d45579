using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.Modeling.ModelingMenu;
using Talneto.LanraTixHead.Systems.Modeling.ModelingMenu.GeoTargetModeling;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using Tests.Geology;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Tools
{
    public class ModelingTests
    {
        static T Run<T>(System.Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().BaseType.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        static Button Clickable(Component control) => control.GetComponent<Button>();

        // The modelling menu panel, opened as its hand-menu button asks the menu panels service (the button itself shows
        // only under a licence with the modelling panel), and its part T.
        static T OpenPanel<T>(IMenuPanelsService panels) where T : MonoBehaviour
        {
            panels.RequestPanelStateChange(MenuPanelType.Modeling, MenuPanelState.Open);
            var part = ToolScene.Find<T>();
            Assert.True(GeologyRoom.Until(() => part.isActiveAndEnabled));
            return part;
        }

        [Fact]
        public void TheSignedInUsersLicenceIsRefusedSoTheModellingToolsStayHidden()
        {
            using var scene = new ToolScene();
            var cloud = scene.Resolve<ILanraTixCloudService>();
            Assert.Equal(ConnectResult.Success, Run(() => cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = scene.Url })));
            Assert.Equal(SignInResult.Success, Run(() => cloud.PasswordSignIn("demo@example.com", "x")));
            var rights = scene.Resolve<LicenseRightsService>();
            Run(async () => { await rights.SetLicenseConfiguration(); return 0; });

            // The hand menu shown again reads the licence.
            var button = ToolScene.Find<ModelingToolsButton>();
            button.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            Assert.Equal(LicenseType.Explorer, rights.LicenseConfiguration.LicenseType);
            Assert.False(rights.LicenseConfiguration.ModelingPanel);
            Assert.False(button.GetComponent<HandMenuButton>().IsActive);
        }

        [Fact]
        public void AWellAndAGeoTargetClickedOnAHorizonFromThePanelAreMadeThenUndone()
        {
            using var room = new GeologyRoom();
            var horizon = room.Import(GeologyRoom.Horizon("h-1", "Top", 1000)).Single();
            var target = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(room.ViewModel.GetViewModel(horizon));
            var pointer = new Pointer { Target = target, Point = target.transform.position };
            var selection = room.Resolve<ISelectHoverService>();
            bool Selected(IItem item) => selection.CurrentSelection != null && selection.CurrentSelection.TryGetViewModel(out IGameObjectViewModel shown) && shown == room.ViewModel.GetViewModel(item);
            var wells = OpenPanel<ModelPanelWells>(room.Resolve<IMenuPanelsService>());

            // Each part's create toggle, then a click on the horizon; the user goes on once the panel has selected the
            // new well, which it does when the well's view model is made, after the project holds the well (the well
            // selected late resets the geo-target panel to its create tab, dropping the new target's selection).
            Clickable(Field<ToggleButtonHelper>(wells, "m_toggleButtonHelper")).onClick.Invoke();
            room.Resolve<IPointerService>().PointerClicked(pointer);
            Assert.True(GeologyRoom.Until(() => room.Project.Items.OfType<WellBore>().Count() == 1 && Selected(room.Project.Items.OfType<WellBore>().Single())));
            var targets = ToolScene.Find<ModelPanelGeoTarget>();
            Clickable(Field<ToggleButtonHelper>(targets, "m_toggleButtonHelper")).onClick.Invoke();
            room.Resolve<IPointerService>().PointerClicked(pointer);
            Assert.True(GeologyRoom.Until(() => room.Project.Items.OfType<GeoTarget>().Count() == 1));
            // The panel selects and shows the new target (its shape unchanged) before the user undoes.
            Assert.True(GeologyRoom.Until(() => Selected(room.Project.Items.OfType<GeoTarget>().Single())) && GeologyRoom.Settled());

            var undo = Clickable(ToolScene.Find<UndoButton>());
            undo.onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !room.Project.Items.OfType<GeoTarget>().Any()));
            undo.onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !room.Project.Items.OfType<WellBore>().Any()));
        }

        // The logs part's DLS button gives a well a dog-leg log: a value at every 10 m station but the first and the last,
        // its range ending at its last value.
        [Fact]
        public void TheDLSButtonGivesAWellADoglegLogOverItsInnerStations()
        {
            using var room = new GeologyRoom();
            var well = room.Import(GeologyRoom.Well("w-1", "Well A", 300)).OfType<WellBore>().Single();
            var logs = OpenPanel<ModelPanelLogs>(room.Resolve<IMenuPanelsService>());
            ((Button)typeof(ModelPanelLogs).GetField("m_dlsLogButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(logs)).onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => well.Logs.Any(l => l.Name == "DLS" && ((ValuesPropertyAccessor)l.Accessor).Data.Count > 0)));
            var dls = well.Logs.Single(l => l.Name == "DLS");
            Assert.Equal((29, 10f, 290f, 10f), (((ValuesPropertyAccessor)dls.Accessor).Data.Count, dls.Start, dls.End, dls.Step));
        }

        [Fact]
        public void UndoAndRedoWithNothingDoneChangeNothing()
        {
            using var scene = new ToolScene();
            var stack = scene.Resolve<CommandStackService>();
            var modeling = scene.Resolve<IConceptModelingService>();
            var undo = OpenPanel<UndoButton>(scene.Resolve<IMenuPanelsService>());
            var switched = 0;
            modeling.ModelingModeSwitched += () => switched++;

            Clickable(undo).onClick.Invoke();
            Clickable(ToolScene.Find<RedoButton>()).onClick.Invoke();
            Assert.False(stack.CanUndo || stack.CanRedo);
            Assert.True(switched >= 1);
        }
    }
}
