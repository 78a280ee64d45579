/*
 * Extracts texture files from a zip archive into a temporary folder and loads them as Unity
 * textures. The constructor empties that folder. GetAvailableTextures writes each entry that
 * passes IsValidTextureFile into it and returns the written paths. LoadTexture later reads one of
 * those paths on a worker thread and builds the texture. IsValidTextureFile must be assigned
 * before listing.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Talneto.LanraTix.Platform.Unity.Services;
using TriLibCore;
using System;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public class ZipFileTextureImporter : ITextureImporter
    {
        /// <summary>
        /// Shared by all instances; entries are flattened into this one folder, so same-named files
        /// from different archive folders map to one path.
        /// </summary>
        private static string BasePath = UnityEngine.Application.persistentDataPath + "/TempTextures/";
        
        public Func<string, bool> IsValidTextureFile;
        
        private IUnityThreadHelperService m_threadService;
        
        /// <summary>
        /// Paths written during the current listing, cleared at its start; a repeated flattened
        /// name is written once, and its path is returned again for each repeat.
        /// </summary>
        private readonly HashSet<string> m_extractedPaths = new HashSet<string>();
        
        public ZipFileTextureImporter(IUnityThreadHelperService threadService)
        {
            m_threadService = threadService;
            SetupCache();
        }

        public List<string> GetAvailableTextures(string path)
        {
            // Only the ending is checked, so "azip" also qualifies; other paths give null rather
            // than an empty list.
            if (!path.EndsWith("zip")) return null;
            using FileStream fileStreamIn = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            ZipFile zipFile = new ZipFile(fileStreamIn);
            return LoadTextureFiles(zipFile);
        }
        
        private List<string> LoadTextureFiles(ZipFile zipFile)
        {
            List<string> filePaths = new List<string>();
            m_extractedPaths.Clear();
            foreach (ZipEntry zipEntry in zipFile)
            {
                if(LoadZipEntry(zipFile, zipEntry, out string fileName))
                {
                    filePaths.Add(fileName);
                }
            }
            
            return filePaths;
        }
        
        /// <summary>
        /// Deletes files left in the folder but not its subfolders; Create leaves an existing
        /// folder in place.
        /// </summary>
        private void SetupCache()
        {
            var directory = new DirectoryInfo(BasePath);
            if (directory.Exists)
            {
                foreach (var file in directory.GetFiles())
                {
                    file.Delete();
                }
            }
            directory.Create();
        }
 
        private bool LoadZipEntry(ZipFile zip, ZipEntry zipEntry, out string fileName)
        {
            fileName = "_";
            if (!zipEntry.IsFile)
                return false;
            var entryFileName = zipEntry.Name;

            if (entryFileName.Contains("DS_Store")) return false;
            
            if (!IsValidTextureFile(entryFileName)) return false;
            
            byte[] buffer = new byte[4096];
            using Stream zipStream = zip.GetInputStream(zipEntry);
            // Path.GetFileName drops the archive's folders, e.g. "tex/wood.png" becomes BasePath +
            // "wood.png".
            string fullZipToPath = BasePath + Path.GetFileName(entryFileName);
            fileName = fullZipToPath;
            //skip a file already extracted from this archive
            if (!m_extractedPaths.Add(fullZipToPath))
                return true;
            using FileStream streamWriter = File.Create(fullZipToPath);
            StreamUtils.Copy(zipStream, streamWriter, buffer);
            
            return true;
        }
        
        public async Task<Texture2D> LoadTexture(string texturePath)
        {
            var bytes = await Task.Run(()=>{return File.ReadAllBytes(texturePath);});
            // Takes the text after the last '/', e.g. ".../TempTextures/wood.png" gives
            // "wood.png".
            var name = texturePath.Split('/').Last();
            var texture = await CreateTexture(bytes);
            texture.name = name;
            return texture;
        }
        
        private async Task<Texture2D> CreateTexture(byte[] bytes)
        {
            return await TextureService.LoadTextureAsync(bytes);
        }
        
        public static void PostProcessTexture(TextureLoadingContext obj)
        {
        }
    }
}
