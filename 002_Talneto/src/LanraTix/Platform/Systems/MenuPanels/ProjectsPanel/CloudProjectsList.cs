/*
 * A project list of the user's cloud projects that reloads itself whenever the cloud service
 * reports that projects changed. It is offered when the stats count at least one project. It hides
 * projects that are being deleted and, unless PCVR projects are allowed, those marked PCVR-only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class CloudProjectsList : ProjectsList
    {
        protected override void Awake()
        {
            base.Awake();
            // Paired with the removal in OnDestroy; each change event triggers Refresh.
            m_cloudService.Projects.ProjectsChanged += OnProjectsChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_cloudService.Projects.ProjectsChanged -= OnProjectsChanged;
        }

        public override async Task<bool> IsListSuitable()
        {
            ProjectStats stats = await m_cloudService.Projects.GetStats();
            return stats != null && stats.TotalNrOfProjects > 0;
        }

        protected override async Task<List<ProjectModel>> GetProjectsList(bool doRefresh = true)
        {
            var data = await GetCloudProjects(doRefresh);
            if (data != null)
            {
                // The filter runs on every load, so a project stays hidden for as long as its
                // state is Deleting.
                var convertedProjects = data.Projects.Where(project => project.State != ProjectState.Deleting).ToList();

                if (!m_allowPCVRProjects)
                {
                    convertedProjects = convertedProjects.Where(project => !project.IsPcvrOnly).ToList();
                }
                    
                return convertedProjects;
            }
            return null;
        }

        private async void OnProjectsChanged(object sender, System.EventArgs e)
        {
            await Refresh();
        }
    }
}
