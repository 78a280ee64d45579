/*
 * Pairs a project with its overview model; both are set once in the constructor and are read-only
 * from outside the class.
 */
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectThumbnailInfo
    {
        public ProjectThumbnailInfo(ProjectModel project, ProjectOverviewModel projectOverview)
        {
            Project = project;
            ProjectOverview = projectOverview;
        }

        public ProjectModel Project { get; private set; }
        public ProjectOverviewModel ProjectOverview { get; private set; }
    }

}
