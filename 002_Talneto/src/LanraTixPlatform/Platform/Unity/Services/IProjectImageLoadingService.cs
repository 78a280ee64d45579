using System.Threading.Tasks;
using UnityEngine;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Utils;
using PrivateMeetingroom.Head.Scripts.Systems.World;
using UnityEngine.Networking;
using Zenject;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services
{
    /// <summary>
    /// Loads project images and overviews, and caches them.
    /// </summary>
    public interface IProjectImageLoadingService
    {
        /// <summary>
        /// Get project image based on a given project model.
        /// </summary>
        /// <param name="project">A project model.</param>
        /// <returns>The sprite to to use as a project icon.</returns>
        public Task<Sprite> GetProjectImage(ProjectModel project);
        
        /// <summary>
        /// Fetches the overview data for a project.
        /// </summary>
        public Task<ProjectOverviewModel> GetProjectOverview(ProjectModel projectModel);
        
        /// <summary>
        /// Reset our cached data, fetching the project information from the cloud again next time we enter the workspace.
        /// </summary>
        public void ResetProjectInformationCache();
    }
    

}
