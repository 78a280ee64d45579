using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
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

        // An administrator in a cloud demo (none of its members) may make stories though the licence is refused: the screen
        // menu's story creator opens the creator; two steps added and titled there, published and synced reach the cloud.
        [Fact]
        public void AnAdministratorMakesAndPublishesAStoryInACloudDemoThroughTheCreator()
        {
            using var app = new App(serving: c => c.Accounts.Grant("Admin"));
            app.OpenCloudDemo("Volcano");
            var presentation = app.Get<IPresentationSetupService>();
            Assert.False(app.Get<ILicenseRightsService>().HasUserPresentationCreationRights());
            Assert.True(SettingsTests.Screen("StoryCreator").activeSelf);
            SettingsTests.Screen("StoryCreator").GetComponent<Button>().onClick.Invoke();
            var creator = Object.FindObjectOfType<PresentationCreatorPanelController>();
            Assert.Equal(PresentationRole.CREATOR, presentation.SelectedPresentationRole);

            var titles = new[] { "Crater", "Lava flows" };
            foreach (var title in titles)
            {
                creator.AddStepButton.onClick.Invoke();
                Assert.True(app.Until(() => presentation.SelectedRoomState != null && presentation.SelectedRoomState.StepTitle == ""));
                creator.TextArea_Normal.GetComponentsInChildren<PresentationStepTextField>().First(f => f.textType == PresentationStepTextField.TextType.Title)
                    .GetComponent<TMP_InputField>().text = title;
            }
            Assert.Equal(2, creator.StepsParent.GetComponentsInChildren<PresentationStepWidget>().Length);
            creator.PublishButton.button.onClick.Invoke();
            Object.FindObjectOfType<SyncPresentationButton>().SyncButton.onClick.Invoke();
            Assert.True(app.Until(() => presentation.SyncState == SyncState.SYNCED));

            var saved = App.Run(() => app.Get<ILanraTixCloudService>().Projects.ActiveProject.Presentations.GetPresentations()).Single();
            Assert.Equal(titles, saved.Steps.Select(s => s.Model.Title));
            Assert.Equal(RoomPresentation.PresentationFeatures.Published, saved.Features);

            // Closed, the creator follows a refresh of the presentation: reopened, it shows the two steps once.
            creator.gameObject.SetActive(false);
            App.Await(presentation.RefreshPresentation());
            creator.gameObject.SetActive(true);
            app.Frames(2);
            Assert.Equal(2, creator.StepsParent.GetComponentsInChildren<PresentationStepWidget>().Length);
        }

        // Three steps made one by one through the loaded project's presentation (on the frame loop, as the app makes its
        // calls), each saved as it is made, then published and saved: the cloud holds all three, in order, though the
        // reload each save announces comes while the next step is made.
        [Fact]
        public void StepsMadeOneAfterAnotherAllReachTheCloud()
        {
            using var app = new App();
            app.OpenProject("Outcrop");
            var project = app.Get<ILanraTixCloudService>().Projects.ActiveProject;
            var titles = new[] { "Basin", "Horizons", "Faults" };
            async Task<RoomPresentation> Make()
            {
                await project.LoadAsync();
                var tour = await project.Presentations.CreateNew("Tour");
                foreach (var title in titles) await (await tour.AddStep(title)).SaveAsync();
                tour.Features = RoomPresentation.PresentationFeatures.Published;
                await tour.SaveAsync(true);
                return tour;
            }
            var made = App.Await(Make());
            var saved = App.Run(() => project.Presentations.GetPresentationByID(made.Id));
            Assert.Equal(titles, saved.Steps.Select(s => s.Model.Title));
        }

        // A step added and saved only with its presentation, which is then saved once more: the step is held once, both
        // here and in the cloud.
        [Fact]
        public void AStepSavedWithItsPresentationIsHeldOnce()
        {
            using var app = new App();
            app.OpenProject("Outcrop");
            var project = app.Get<ILanraTixCloudService>().Projects.ActiveProject;
            async Task<RoomPresentation> Make()
            {
                await project.LoadAsync();
                var tour = await project.Presentations.CreateNew("Tour");
                await tour.AddStep("Basin");
                await tour.SaveAsync(true);
                await tour.SaveAsync(true);
                return tour;
            }
            var made = App.Await(Make());
            Assert.Equal(new[] { "Basin" }, made.Steps.Select(s => s.Model.Title));
            var saved = App.Run(() => project.Presentations.GetPresentationByID(made.Id));
            Assert.Equal(new[] { "Basin" }, saved.Steps.Select(s => s.Model.Title));
        }
    }
}
