/*
 * Holds the prefab and image configurations given at construction and passes colour-set texture
 * lookups on to the colour-set service.
 */
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Configurations;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services 
{
	public class ResourcesService : IResourcesService
	{
		public LanraTixPrefabsConfiguration Prefabs { get; }
		public LanraTixImagesConfiguration Images { get; }
		protected IColorSetService m_colorSetService;
		
		public ResourcesService(LanraTixPrefabsConfiguration prefabs, LanraTixImagesConfiguration images, IColorSetService colorSetService)
		{
			Prefabs = prefabs;
			Images = images;
			m_colorSetService = colorSetService;
		}

		/// <summary>
		/// Returns whatever the colour-set service returns for this name, with no caching or checks
		/// here.
		/// </summary>
		public Texture2D GetTexture(string colorSetname)
		{
			return m_colorSetService.GetTextureFromColorSet(colorSetname);
		}
	}
}
