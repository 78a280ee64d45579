using System;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Serialization;

namespace Talneto.LanraTix.Platform.Core.Imports
{
    /// <summary>
    /// Loads the active cloud project: pulls its repository into the project, then reads the saved view
    /// state. Reports Done when finished, loaded or not.
    /// </summary>
    public sealed class ImportFromCloud
    {
        private readonly ISerializationManager m_serializationManager;

        public ImportFromCloud(ISerializationManager serializationManager)
        {
            m_serializationManager = serializationManager;
        }

        public async Task<bool> ImportAsync(IProjectViewModel projectViewModel, Action<ProgressModel> progress, CancellationToken token)
        {
            var cloudProject = ServiceContainer.Instance.GetService<ILanraTixCloudService>()?.Projects?.ActiveProject;
            progress?.Invoke(new ProgressModel { Progress = 0 });
            var loaded = cloudProject != null && await cloudProject.LoadAsync(token);
            if (loaded && !token.IsCancellationRequested)
            {
                await m_serializationManager.Read(m_serializationManager.FullPathBase);
            }

            progress?.Invoke(new ProgressModel { Done = true, Progress = 100 });
            return loaded;
        }
    }
}
