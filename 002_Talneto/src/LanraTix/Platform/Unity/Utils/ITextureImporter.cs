using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Interface that gets texture from different locations and also a list of textures available on server or cloud.
    /// </summary>
    public interface ITextureImporter
    {
        /// <summary>
        /// A List of available texture already on the server or cloud.
        /// </summary>
        /// <param name="path">Context</param>
        public List<string> GetAvailableTextures(string path);
        
        /// <summary>
        /// Load the texture based on a string path.
        /// </summary>
        /// <param name="texturePath">Path of the texture e.g. name of texture file or an uri.</param>
        /// <returns>A task with the texture</returns>
        public Task<Texture2D> LoadTexture(string texturePath);
    }

}
