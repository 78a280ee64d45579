/*
 * Answers whether the open project holds items of a given type, and whether it holds a core set
 * with at least one core. For local imports it waits for the project to load and scans the loaded
 * item view models. Otherwise it asks the cloud repository for the selected project's metadata and
 * checks the item types there. CoreExistInProject uses that type check as a quick gate and only
 * then looks at the loaded core sets.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using System.Linq;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Unity.Services
{
	public class RepositoryItemExistCheckerService:IRepositoryItemExistCheckerService
	{
		private IProjectService m_projectService;
		private IDemoMetaDataProviderService m_demoMetaDataProviderService;
		private ILanraTixCloudService m_cloudService;

		public RepositoryItemExistCheckerService(IProjectService projectService, IDemoMetaDataProviderService demoMetaDataProviderService, 
			ILanraTixCloudService cloudService)
		{
			m_projectService = projectService;
			m_demoMetaDataProviderService = demoMetaDataProviderService;
			m_cloudService = cloudService;
		}

		public async Task<bool> CoreExistInProject()
		{
			if(m_projectService.ProjectViewModel == null)
				return false;
			
			bool anyCoreSetFound = await ItemTypeExistsInProject<ICoreSet>();
			if (!anyCoreSetFound)
				return false;
			
			// The type check can pass before the project has loaded, so the cores are read only
			// after the wait reports success; if the wait fails, the result is false.
			bool projectLoadedInTime = await UnityThreadHelperService.WaitUntil(() => m_projectService.Loaded, 20, 30);
			
			bool containsCore = false;
			if (projectLoadedInTime)
			{
				// Null items, and items with a null type, drop out because IsAssignableFrom
				// returns false for null.
				containsCore = m_projectService.ProjectViewModel.ItemViewModels.Where(x => typeof(ICoreSet).IsAssignableFrom(x?.Item?.GetType())).Select(x => x.Item)
					.Cast<ICoreSet>().Any(x => x.Cores.Any());
			}
			else
			{
				containsCore = false;
			}

			return containsCore;

		}

		public async Task<bool> ItemTypeExistsInProject<T>() where T : Core.Objects.IItem
		{
			bool exists = false;
			
			if (m_projectService.ImportType == IMPORTTYPE.LOCAL)
			{
				await UnityThreadHelperService.WaitUntil(() => m_projectService.Loaded, 20, 30);
				exists = m_projectService.ProjectViewModel.ItemViewModels.Any(x => typeof(T).IsAssignableFrom(x?.Item?.GetType()));
			}
			else
			{
				// Cloud projects are checked from repository metadata rather than loaded items, so
				// no loading wait happens here; each entry's ItemType matches T or any type
				// derived from it.
				exists = (await m_cloudService.Projects.Repository.GetMetadata(m_projectService.SelectedProject.Id))
					.Any(x => typeof(T).IsAssignableFrom(x.ItemType));
			}
			
			return exists;
		}
	}
}
