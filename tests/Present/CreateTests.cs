using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Xunit;

namespace Tests.Present
{
    public class CreateTests
    {
        // The licence stand-in refuses, so the owner of a project keeps the fallback rights: no presentation creation.
        [Fact]
        public void TheStoryCreatorIsRefusedToAnOwnerWithoutThePresentationRight()
        {
            using var app = new App();
            app.OpenProject("Outcrop");
            var presentation = app.Get<IPresentationSetupService>();
            var cloud = app.Get<ILanraTixCloudService>();

            Assert.True(cloud.Projects.ActiveProject.IsOwner);
            Assert.False(app.Get<ILicenseRightsService>().HasUserPresentationCreationRights());
            Assert.False(app.Get<IUserProjectPermissionsService>().HasPresentationCreationPermission());
            Assert.False(presentation.CanEdit);
            Assert.False(SettingsTests.Screen("StoryCreator").activeSelf);
            Assert.False(SettingsTests.Screen("PresentationCreatorPanel").activeInHierarchy);
            Assert.Equal(PresentationRole.NONE, presentation.SelectedPresentationRole);
            Assert.Empty(App.Run(() => cloud.Projects.ActiveProject.Presentations.GetPresentations()));
        }
    }
}
