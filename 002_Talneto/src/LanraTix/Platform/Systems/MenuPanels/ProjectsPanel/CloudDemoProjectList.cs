/*
 * A project list of cloud demos. It is offered only when the cloud stats report at least one demo,
 * and each demo in the cloud data becomes a ProjectModel marked as a cloud demo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class CloudDemoProjectList : ProjectsList
    {
        public override async Task<bool> IsListSuitable()
        {
            ProjectStats stats = await m_cloudService.Projects.GetStats();
            return stats != null && stats.NrOfDemos > 0;
        }

        protected override async Task<List<ProjectModel>> GetProjectsList(bool doRefresh = true)
        {
            var data = await GetCloudProjects(doRefresh);
            if (data != null)
            {
                return data.Demos.Select(demo => new ProjectModel
                {
                    Name = demo.Name,
                    Description = demo.Description,
                    Id = demo.Id,
                    IsDemo = true,
                    ProjectType = ProjectType.CloudDemo,
                }).ToList();
            }
            // No cloud data gives null rather than an empty list.
            return null;
        }
    }
}
