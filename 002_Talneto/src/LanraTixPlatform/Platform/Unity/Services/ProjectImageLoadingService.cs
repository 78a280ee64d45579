/*
 * Supplies thumbnail sprites and overview summaries for projects: local demo projects are served
 * from bundled demo data, and all others from the cloud service. Cloud images and all overviews
 * are cached per project as tasks, stored before they finish, so callers asking for the same
 * project while it loads share one request. ResetProjectInformationCache destroys finished sprites
 * and empties both caches, so the next calls fetch again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services
{
	public class ProjectImageLoadingService : IProjectImageLoadingService
	{
		private readonly IDemoMetaDataProviderService m_demoService;
		private readonly ILanraTixCloudService m_lanratixCloudService;
		private readonly ILanraTixCloudService m_cloudService;
		private readonly RuntimeVariableSettings m_runtimeSettings;
		private readonly ApplicationType m_applicationType;

		public ProjectImageLoadingService(ILanraTixCloudService cloudService, IDemoMetaDataProviderService demoMetaDataProviderService, ILanraTixCloudService lanraTixCloudService,
			RuntimeVariableSettings runtimeVariableSettings, ApplicationType applicationType)
		{
			m_cloudService = cloudService;
			m_demoService = demoMetaDataProviderService;
			m_lanratixCloudService = lanraTixCloudService;
			m_runtimeSettings = runtimeVariableSettings;
			m_applicationType = applicationType;
		}


		public async Task<Sprite> GetProjectImage(ProjectModel project)
		{
			// Demo images are returned directly and never enter the sprite cache.
			if(project.ProjectType == ProjectType.LocalDemo)
			{
				return GetDemoProjectImage(project);
			}

			// The task is cached at once, not its result, so a second call arriving mid-download
			// awaits the same task instead of starting another.
			if(!m_projectImageSprites.ContainsKey(project.Id))
			{
				m_projectImageSprites.Add(project.Id, GetProjectSpriteImage(m_cloudService.Projects.GetProjectImage(project.Id)));
			}

			Task<Sprite> spriteTask = m_projectImageSprites[project.Id];

			// A completed task is unwrapped synchronously; a faulted task stays cached and is
			// rethrown on each call until the cache is reset.
			return spriteTask.IsCompleted ? spriteTask.Result : await spriteTask;
		}

		private Dictionary<string, Task<Sprite>> m_projectImageSprites = new Dictionary<string, Task<Sprite>>();

		private Dictionary<string, Task<ProjectOverviewModel>> m_projectOverviews =
			new Dictionary<string, Task<ProjectOverviewModel>>();

		public async Task<ProjectOverviewModel> GetProjectOverview(ProjectModel projectModel)
		{
			// Projects without an Id are keyed by Name, so a demo project with an empty Id still
			// gets one cache entry.
			var key = string.IsNullOrEmpty(projectModel.Id) ? projectModel.Name : projectModel.Id;
			if (!m_projectOverviews.ContainsKey(key))
			{
				m_projectOverviews.Add(key, GetProjectOverviewTask(projectModel));
			}

			Task<ProjectOverviewModel> overviewTask = m_projectOverviews[key];

			return overviewTask.IsCompleted ? overviewTask.Result : await overviewTask;
		}


		public void ResetProjectInformationCache()
		{
			foreach (KeyValuePair<string, Task<Sprite>> projectSprite in m_projectImageSprites)
			{
				// Only sprites that finished loading are destroyed; tasks still running are just
				// dropped from the cache.
				if (projectSprite.Value.Status == TaskStatus.RanToCompletion)
				{
					UnityEngine.Object.Destroy(projectSprite.Value.Result);
				}
			}

			m_projectImageSprites.Clear();
			m_projectOverviews.Clear();
		}

		private async Task<ProjectOverviewModel> GetProjectOverviewTask(ProjectModel projectModel)
		{
			if (projectModel.ProjectType == ProjectType.LocalDemo)
			{
				DemoProjectData demoProjectData = m_demoService.GetProjectData(projectModel.Name);

				TargetDevices targetDevice;
				// Maps the running application to the device flag used to count stories; PCVR and
				// PCIGLOO count Oculus stories, and any other type throws when the cached task is
				// awaited.
				switch (m_applicationType)
				{
					case ApplicationType.HOLOLENS:
						targetDevice = TargetDevices.HOLOLENS;
						break;
					case ApplicationType.OCULUS:
						targetDevice = TargetDevices.OCULUS;
						break;
					case ApplicationType.ARFOUNDATION:
						targetDevice = TargetDevices.AR;
						break;
					case ApplicationType.PCVR:
						targetDevice = TargetDevices.OCULUS;
						break;
					case ApplicationType.PCIGLOO:
						targetDevice = TargetDevices.OCULUS;
						break;
					default:
						throw new NotImplementedException();
				}

				// A story flagged HOLOLENS and OCULUS counts as one story both on HoloLens and on
				// PCVR, because HasFlag tests a single bit.
				return new ProjectOverviewModel()
				{
					NrOf3DStories = demoProjectData.Presentations.Where(story => story.TargetDevices.HasFlag(targetDevice)).Count(),
					Content3D = demoProjectData.Assets.Select(x => new ContentInfo() {Count = x.Count, Type = x.ContentName}).ToArray(),
					Admin = Array.Empty<UserModel>(),
					Files = Array.Empty<ContentInfo>()
				};
			}

			return await m_lanratixCloudService.Projects.GetOverview(projectModel.Id);
		}

		private async Task<Sprite> LoadImageSprite(string filePath)
		{
			Texture2D texture2D = await TextureService.AsyncImageLoaderLoadPath(filePath);
			if (texture2D == null)
			{
				return null;
			}

			// The sprite spans the whole texture, with its pivot at the bottom-left corner and 100
			// pixels per world unit.
			return Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), new Vector2(0.0f, 0.0f), 100.0f);
		}

		private Sprite GetDemoProjectImage(ProjectModel project)
		{
			DemoProjectData demoProjectData = m_demoService.GetProjectData(project.Name);
			// Falls back to the configured default image when the demo data or its image is
			// missing.
			if (demoProjectData?.Image == null)
			{
				return m_runtimeSettings.DefaultDemoImage;
			}

			return demoProjectData?.Image;
		}

		private async Task<Sprite> GetProjectSpriteImage(Task<Talneto.LanraTix.Platform.Core.Cloud.Projects.CloudProjectImage> imageTask)
		{
			Talneto.LanraTix.Platform.Core.Cloud.Projects.CloudProjectImage thumbImage = await imageTask;
			// A missing image, file name or local file yields a null sprite rather than an
			// exception.
			if (thumbImage == null || thumbImage.FileName == null || !System.IO.File.Exists(thumbImage.FileName))
			{
				return null;
			}
			Sprite displaySprite = await LoadImageSprite(thumbImage.FileName);
			if (displaySprite == null)
			{
				return null;
			}

			// The sprite is named after the cloud item Id plus "_Sprite".
			displaySprite.name = thumbImage.Item.Id + "_Sprite";
			return displaySprite;
		}
	}
}
