using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation
{
    /// <summary>
    /// Controls whether teleporting is allowed, with per-object blockers.
    /// </summary>
    public interface ITeleportationService : IService
    {
        /// <summary>
        /// Teleporting stays blocked until every blocker has called UnBlockTeleportation with the
        /// same reference.
        /// </summary>
        public bool CanTeleport { get; }
        /// <summary>
        /// Block the teleportation until Unblock is called again.
        /// </summary>
        /// <param name="blocker">The reference to the object that called the block</param>
        public void BlockTeleportation(object blocker);
        
        /// <summary>
        /// End the current teleportation session.
        /// </summary>
        public void EndTeleportation();

        /// <summary>
        /// Call this when starting to display the teleportation graphics (the circle the target)
        /// </summary>
        public void StartTeleportation();
        
        /// <summary>
        /// Unblock teleportation if you called block.
        /// </summary>
        /// <param name="blocker">The reference to the object that called the block</param>
        public void UnBlockTeleportation(object blocker);
        
        /// <summary>
        /// Will be triggered when the ability to teleport has changed.
        /// </summary>
        public event Action<bool> CanTeleportChanged;
        /// <summary>
        /// Event that is called once teleportation has been initiated.
        /// </summary>
        public event Action TeleportationStarted;

        /// <summary>
        /// Event that is called once teleportation has been finished, either through a completed or canceled teleportation.
        /// </summary>
        public event Action TeleportationEnded;
    }
}
