using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.Modeling.ModelingMenu;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Platform.Core.Cloud.Infrastructure;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class ModelingTests
    {
        static T Run<T>(System.Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();

        [Fact]
        public void TheSignedInUsersLicenceIsRefusedSoTheModellingToolsStayHidden()
        {
            using var scene = new ToolScene();
            var cloud = scene.Resolve<ILanraTixCloudService>();
            Assert.Equal(ConnectResult.Success, Run(() => cloud.ConnectToLanraTix(new LanraTixServer { Name = "Local", Url = scene.Url })));
            Assert.Equal(SignInResult.Success, Run(() => cloud.PasswordSignIn("demo@example.com", "x")));
            var rights = scene.Resolve<LicenseRightsService>();
            Run(async () => { await rights.SetLicenseConfiguration(); return 0; });

            var button = scene.HandMenuToggle<ModelingToolsButton>();
            EngineLoop.RunFrame();
            Assert.Equal(LicenseType.Explorer, rights.LicenseConfiguration.LicenseType);
            Assert.False(rights.LicenseConfiguration.ModelingPanel);
            Assert.False(button.GetComponent<HandMenuButton>().IsActive);
        }

        [Fact]
        public void UndoAndRedoWithNothingDoneChangeNothing()
        {
            using var scene = new ToolScene();
            var stack = scene.Resolve<CommandStackService>();
            var modeling = scene.Resolve<IConceptModelingService>();
            Button undo = null, redo = null;
            scene.Make("Undo", go => Set(go.AddComponent<UndoButton>(), "m_undoButton", undo = go.AddComponent<Button>()));
            scene.Make("Redo", go => Set(go.AddComponent<RedoButton>(), "m_redoButton", redo = go.AddComponent<Button>()));
            var switched = 0;
            modeling.ModelingModeSwitched += () => switched++;

            undo.onClick.Invoke();
            redo.onClick.Invoke();
            Assert.False(stack.CanUndo || stack.CanRedo);
            Assert.True(switched >= 1);
        }
    }
}
