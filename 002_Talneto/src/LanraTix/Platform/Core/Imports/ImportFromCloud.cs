/*
 * Opens a cloud project in three steps whose order matters. It first makes the project the cloud
 * service's active project, then awaits the active project's load, then awaits the serialization
 * manager's fetch of files. Progress goes out on a 0 to 100 scale: 0 before the load, 90 after it,
 * 100 with Done set at the end.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Data;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Serialization;

namespace Talneto.LanraTix.Platform.Core.Imports
{
    /// <summary>
    /// Opens a cloud project: makes it the cloud's active project, loads its items from the project repository, then
    /// fetches the room's saved state files.
    /// </summary>
    public sealed class ImportFromCloud
    {
        private readonly ISerializationManager m_serializationManager;

        public ImportFromCloud(ISerializationManager serializationManager)
        {
            m_serializationManager = serializationManager;
        }

        public async Task<bool> ImportAsync(ProjectViewModel projectViewModel, Action<ProgressModel> progress, CancellationToken token)
        {
            var cloud = ServiceContainer.Instance.GetService<ILanraTixCloudService>();
            // The checks short-circuit left to right, so SetActiveProject is only called when both
            // the service and the view model exist. Any of the three failing returns false before
            // any progress is reported.
            if (cloud == null || projectViewModel == null || !cloud.SetActiveProject(projectViewModel.Item))
            {
                return false;
            }

            progress?.Invoke(new ProgressModel { Progress = 0 });
            var pulled = await cloud.Projects.ActiveProject.LoadAsync(token);
            // Cancellation is checked only once the load has finished; it throws instead of
            // returning, so the files are not fetched and no final progress is sent.
            token.ThrowIfCancellationRequested();
            progress?.Invoke(new ProgressModel { Progress = 90 });

            // The file fetch runs even when the load returned false. The load's result is what the
            // method returns, not the fetch's.
            await m_serializationManager.GetFilesFromCloud();
            progress?.Invoke(new ProgressModel { Done = true, Progress = 100 });
            return pulled;
        }
    }
}
