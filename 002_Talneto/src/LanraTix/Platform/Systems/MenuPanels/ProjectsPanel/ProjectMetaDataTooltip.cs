/*
 * Fills a tooltip with a project's description and info fields: last opened time, size, and a
 * count per content type. Local demos read their data from the demo provider service. Other
 * projects fetch repository metadata from the cloud under a cancellation token. Items whose name
 * is in ExcludedProjectItems get no count line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Systems.Tooltip;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectMetaDataTooltip : MonoBehaviour
    {
        [Space]
        public string[] ExcludedProjectItems = new string[] { "Area", "CRS", "Information point" };

        [SerializeField] private TooltipWithInfoFields m_tooltip;
        
        private IRepositoryService m_repositoryService;
        private ILanraTixCloudService m_cloudService;
        private IDemoMetaDataProviderService m_demoService;
        private ProjectModel m_project;

        [Inject]
        public void Construct(ILanraTixCloudService cloudService, IDemoMetaDataProviderService demoService)
        {
            m_cloudService = cloudService;
            m_demoService = demoService;
            m_repositoryService = m_cloudService.Projects.Repository;
        }

        public async Task SetProject(ProjectModel projectModel, CancellationToken token)
        {
            m_project = projectModel;

            if(m_project.ProjectType == ProjectType.LocalDemo)
            {
                SetLocalDemoData();
            }
            else
            {
                await SetCloudProjectData(token);
            }
        }

        private void SetLocalDemoData()
        {
            // The description is set first, so it shows even when no demo data is found; in that
            // case the info fields are left as they were.
            m_tooltip.SetDescription(m_project.Description);

            var demoProjectData = m_demoService.GetProjectData(m_project.Name);
            if (demoProjectData == null) return;

            var infoFields = new Dictionary<string, string>();
            infoFields.Add("Last opened", StringUtility.FormatProjectDate(m_project.LastViewedTime));
            // The demo size is in megabytes and is scaled to bytes for GetProjectSize; for
            // example, 12.5 becomes 12,500,000 and shows as "12.50 Mb".
            infoFields.Add("Size", GetProjectSize(Convert.ToInt64(demoProjectData.Size*1000000)));

            foreach (var asset in demoProjectData.Assets)
            {
                if (ExcludedProjectItems.Contains(asset.ContentName)) continue;

                // Dictionary.Add throws on a repeated key, so each shown asset name must differ
                // from the others and from "Last opened" and "Size".
                infoFields.Add(asset.ContentName, $"{asset.Count}");
            }
            m_tooltip.SetInfoFields(infoFields);
        }

        private async Task SetCloudProjectData(CancellationToken token = default)
        {
            m_tooltip.SetDescription(m_project.Description);

            // A null result becomes an empty array, which gives a size of " - " and no counts.
            RepositoryMetadata[]? projectMetaData = await m_repositoryService.GetMetadata(m_project.Id, token) ?? Array.Empty<RepositoryMetadata>();
            if (token.IsCancellationRequested) return; //Don't continue this function if it's cancelled
            // Groups items by item type; each group is labeled with its first item's description
            // and shown with the group's item count.
            Dictionary<Type, List<RepositoryMetadata>> projectMetaDataGrouped = projectMetaData.GroupBy(x => x.ItemType).ToDictionary(grp => grp.Key, grp => grp.ToList());

            var infoFields = new Dictionary<string, string>()
            {
                { "Last opened", StringUtility.FormatProjectDate(m_project.LastViewedTime) },
                { "Size", GetProjectSize(projectMetaData.Sum(x => x.Size)) },
            };

            foreach (KeyValuePair<Type, List<RepositoryMetadata>> item in projectMetaDataGrouped)
            {
                if (ExcludedProjectItems.Contains(item.Value[0].Description)) continue;
                    
                infoFields.Add(item.Value[0].Description, $"{item.Value.Count}");
            }

            m_tooltip.SetInfoFields(infoFields);
        }

        /// <summary>
        /// Converts bytes to decimal megabytes with two decimals: 1,234,567 becomes "1.23 Mb", and
        /// zero or less shows " - ".
        /// </summary>
        private string GetProjectSize(long size)
        {
            if (size <= 0) return " - ";
            float sizeInMb = size / 1000000f;
            return $"{sizeInMb:F2} Mb";
        }
    }
}
