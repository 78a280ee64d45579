using System;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Core.Data;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Serialization;

namespace Talneto.LanraTix.Platform.Core.Imports
{
    /// <summary>
    /// Opens a cloud project: pulls its items from the project repository into the project, then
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
            var repositoryService = ServiceContainer.Instance.GetService<IRepositoryService>();
            var projectId = ServiceContainer.Instance.GetService<ILanraTixCloudService>()?.Projects?.ActiveProject?.Id;
            if (repositoryService == null || string.IsNullOrEmpty(projectId) || projectViewModel == null)
            {
                return false;
            }

            progress?.Invoke(new ProgressModel { Progress = 0 });
            var pulled = await repositoryService.PullAsync(projectViewModel.Item, projectId, token);
            token.ThrowIfCancellationRequested();
            progress?.Invoke(new ProgressModel { Progress = 90 });

            await m_serializationManager.GetFilesFromCloud();
            progress?.Invoke(new ProgressModel { Done = true, Progress = 100 });
            return pulled;
        }
    }
}
