/*
 * Loads the room scene and opens a local demo project once the room has been placed.
 * LoadFirstTimeTour awaits the additive scene load, makes that scene active, then subscribes to
 * the placement service's room-placed event. The first such event unsubscribes the handler and
 * opens a demo project named after the matching dataset.
 */
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Talneto.LanraTix.HEAD.Systems.FirstTimeUser
{
    public class FirstTimeTourLoader_Hololens : IFirstTimeTourLoader
    {
        private readonly IProjectOpenAndCloseService m_projectOpenAndCloseService;
        private readonly IDatasetService m_datasetService;
        private readonly IPlacementService m_placementService;
        private readonly DemoProjectData m_demoProjectData;

        public FirstTimeTourLoader_Hololens(DemoProjectData demoToLoad)
        {
            m_projectOpenAndCloseService = ServiceContainer.Instance.GetService<IProjectOpenAndCloseService>();
            m_datasetService = ServiceContainer.Instance.GetService<IDatasetService>();
            m_placementService = ServiceContainer.Instance.GetService<IPlacementService>();
            m_demoProjectData = demoToLoad;
        }

        public async Task LoadFirstTimeTour()
        {
            await LoadRoomScene();
            // The subscription happens only after the scene load finishes, so a room-placed event
            // raised during loading is not seen here.
            m_placementService.OnRoomPlaced += OnRoomPlaced;
        }

        private async Task LoadRoomScene()
        {
            string room = ApplicationConstants.RoomScene;

            Resources.UnloadUnusedAssets();
            AsyncOperation loadOperation = SceneManager.LoadSceneAsync(room, LoadSceneMode.Additive);
            // The load operation is polled every 100 ms, so the scene becomes active up to about
            // 100 ms after it finishes loading.
            while (!loadOperation.isDone)
                await Task.Delay(100);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(room));
        }

        private void OnRoomPlaced()
        {
            // Unsubscribing first makes the demo open only once, even if the room is placed again.
            m_placementService.OnRoomPlaced -= OnRoomPlaced;
            LoadFirstLocalDemo();
        }

        private void LoadFirstLocalDemo()
        {
            ProjectModel demoProject = new ProjectModel()
            {
                Name = m_datasetService.Datasets.FirstOrDefault(name => name == m_demoProjectData.name),
                IsDemo = true,
                ProjectType = ProjectType.LocalDemo
            };

            m_projectOpenAndCloseService.OpenProject(demoProject);
        }
    }
}
