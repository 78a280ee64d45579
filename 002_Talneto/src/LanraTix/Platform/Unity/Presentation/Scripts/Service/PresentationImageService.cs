/*
 * Loads step images for a presentation into textures and caches them for lookup by step ID. Cloud
 * steps are downloaded and copied into a per-step folder under the presentation base path. Demo
 * steps are read from the same folder layout without downloading. The cache is emptied on each
 * project load.
 */
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service
{
  public class PresentationImageService : IPresentationImageService, IProjectLoadHandler, IProjectHandler
  {
    private const string ImagesSubFolder = "Images";
    private readonly IPresentationSetupService m_presentationService;
    private readonly IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;

    public int ProjectLoadCallbackIndex { get; }

    /// <summary>
    /// Holds at most one texture per name, because CreateAndStoreTexture removes an older entry
    /// before adding; GetStepImage reads this list.
    /// </summary>
    private List<Texture2D> m_stepTextures = new();

    public PresentationImageService(IPresentationSetupService presentationService)
    {
      m_presentationService = presentationService;
      // Registering lets the events service call OnProjectLoad, which resets the cache between
      // projects.
      m_projectLoadAndCloseService = ServiceContainer.Instance.GetService<IProjectLoadAndCloseEventsService>();
      m_projectLoadAndCloseService.Register(this);
    }
    
    public void OnProjectLoad()
    {
      m_stepTextures.Clear();
    }

    public async Task DownloadStepImageFile(PresentationRoomState state)
    {
      RoomPresentationStepFile? file = state.GetStepImage();
      // When the state has no step image or the download returns null, nothing is copied or
      // loaded, and the cache is left as it was.
      if (file != null && await file.DownloadAsync() != null)
      {
        string dstFolder = Path.Combine(m_presentationService.GetPresentationPathBase(), ImagesSubFolder, state.ID);
        if (!Directory.Exists(dstFolder))
          Directory.CreateDirectory(dstFolder);

        // The copy is also named after the ID, giving Images/<ID>/<ID>. For an ID without a dot,
        // the texture name then equals the ID that GetStepImage matches.
        string dstPath = Path.Combine(dstFolder, state.ID ?? string.Empty);
        
        // Overwrite is on, so downloading the same step again replaces the earlier copy.
        File.Copy(file.FileName, dstPath, true);
        await CreateAndStoreTexture(dstPath);
      }
    }

    public async Task LoadDemoStepImageFile(DemoProjectPresentationStep demoStep)
    {
      // Builds the same path as DownloadStepImageFile, so a demo step finds an image stored under
      // its Id.
      string path = Path.Combine(Path.Combine(m_presentationService.GetPresentationPathBase(), ImagesSubFolder, demoStep.Id), demoStep.Id ?? string.Empty);
      await CreateAndStoreTexture(path);
    }

    private async Task CreateAndStoreTexture(string fileLocation)
    {
      // A missing file is skipped silently.
      if (!File.Exists(fileLocation))
        return;

      Texture2D? texture = await TextureService.LoadTextureAsync(fileLocation);
      if (texture != null)
      {
        texture.name = Path.GetFileNameWithoutExtension(fileLocation);
        // An earlier texture with the same name is removed, so loading a step twice keeps only the
        // newest entry.
        m_stepTextures.RemoveAll(tex => tex.name == texture.name);
        m_stepTextures.Add(texture);
      }
    }

    public Texture2D? GetStepImage(PresentationRoomState? state)
    {
      if (state == null)
        return null;

      // Returns null when no cached texture has a name equal to the ID.
      return m_stepTextures.FirstOrDefault(tex => tex.name == state.ID);
    }
  }
}
