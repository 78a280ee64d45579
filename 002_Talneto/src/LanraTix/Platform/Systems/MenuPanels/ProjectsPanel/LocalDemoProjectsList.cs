/*
 * A project list of demos built from local datasets, capped by the license when the license limits
 * demo projects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class LocalDemoProjectsList : ProjectsList
    {
        private ILicenseRightsService m_licenseService;
        private IDatasetService m_datasetService;
        
        [Inject]
        private void Construct(ILicenseRightsService licenseRightsService, IDatasetService datasetService)
        {
            m_licenseService = licenseRightsService;
            m_datasetService = datasetService;
        }

        public override Task<bool> IsListSuitable()
        {
            // The check runs on a thread-pool task. With a demo limit, it only asks whether the
            // license grants more than zero demos; otherwise it asks whether any dataset exists.
            return Task.Run(() => {
                return m_licenseService.LicenseConfiguration.LimitDemoProjects ? 
                    m_licenseService.LicenseConfiguration.AmountOfDemoProjects > 0 :
                    m_datasetService.Datasets.Count > 0;
            });
        }

        protected override async Task<List<ProjectModel>> GetProjectsList(bool doRefresh = true)
        {
            var licenseConfig = m_licenseService.LicenseConfiguration;

            List<ProjectModel> projects = new List<ProjectModel>();

            // No datasets gives an empty list rather than null, and doRefresh is not used here.
            if (m_datasetService.Datasets == null || !m_datasetService.Datasets.Any()) return projects;
            
            // Take stops at the end of the collection: with 5 datasets, a limit of 2 yields the
            // first 2, a limit of 10 yields all 5, and 0 yields none.
            int nrOfLoadedDemos = licenseConfig.LimitDemoProjects ? licenseConfig.AmountOfDemoProjects : m_datasetService.Datasets.Count;
            return m_datasetService.Datasets.Take(nrOfLoadedDemos).Select(name => new ProjectModel()
            {
                Name = name,
                IsDemo = true,
                ProjectType = ProjectType.LocalDemo,
            }).ToList();
        }
    }
}
