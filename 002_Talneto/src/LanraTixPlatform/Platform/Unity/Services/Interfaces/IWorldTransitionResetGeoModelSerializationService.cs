using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Stores the world transform of the project for each world name, so it can be restored.
    /// </summary>
    public interface IWorldTransitionResetGeoModelSerializationService : IService
    {
        /// <summary>
        /// Add the transform to the list, or overwrite an existing transform.
        /// </summary>
        /// <param name="worldProjectTransform">Transform to add or overwrite.</param>
        public void AddOrOverwriteWorldTransform(WorldProjectTransform worldProjectTransform);

        /// <summary>
        /// Check and return whether the given world name has a transform stored.
        /// </summary>
        /// <param name="worldName">World name to check for.</param>
        /// <param name="worldProjectTransform">Returns just the world name if nothing is stores.</param>
        /// <returns>True if the world has a transform stored, false if not</returns>
        public bool TryGetWorldTransform(string worldName, out WorldProjectTransform worldProjectTransform);
    }
    
    
}
