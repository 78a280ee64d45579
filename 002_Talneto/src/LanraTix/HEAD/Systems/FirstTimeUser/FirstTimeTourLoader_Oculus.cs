/*
 * Loads the room scene additively, makes it active, then opens a local demo project right away,
 * with no room placement step. The load is polled every 100 ms, and the demo's name comes from the
 * dataset list.
 */
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.FirstTimeUser;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Talneto.LanraTix.HEAD.Systems.FirstTimeUser
{
    public class FirstTimeTourLoader_Oculus : IFirstTimeTourLoader
    {
        private readonly IProjectOpenAndCloseService m_projectOpenAndCloseService;
        private readonly IDatasetService m_datasetService;
        private readonly DemoProjectData m_demoProjectData;

        public FirstTimeTourLoader_Oculus(DemoProjectData demoToLoad)
        {
            m_projectOpenAndCloseService = ServiceContainer.Instance.GetService<IProjectOpenAndCloseService>();
            m_datasetService = ServiceContainer.Instance.GetService<IDatasetService>();
            m_demoProjectData = demoToLoad;
        }

        public async Task LoadFirstTimeTour()
        {
            await LoadRoomScene();
            LoadFirstLocalDemo();
        }

        private async Task LoadRoomScene()
        {
            string room = ApplicationConstants.RoomScene;

            Resources.UnloadUnusedAssets();
            AsyncOperation loadOperation = SceneManager.LoadSceneAsync(room, LoadSceneMode.Additive);
            while (!loadOperation.isDone)
                await Task.Delay(100);
            // This runs only after isDone, because SetActiveScene needs a scene that has finished
            // loading.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(room));
        }

        private void LoadFirstLocalDemo()
        {
            // Name is the first dataset equal to the demo data's name, or null when none matches.
            // The project is always flagged as a local demo.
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
