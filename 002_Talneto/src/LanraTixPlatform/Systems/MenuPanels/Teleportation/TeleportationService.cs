using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation
{
    /// <summary>
    /// Counts blockers; teleporting is allowed only while none are registered.
    /// </summary>
    public class TeleportationService : ITeleportationService, IService
    {
        /// <summary>
        /// Any object can act as a blocker key; duplicates are never stored.
        /// </summary>
        private List<object> m_teleportationBlockers = new List<object>();
        
        public bool CanTeleport => m_teleportationBlockers.Count == 0;
        
        public event Action<bool> CanTeleportChanged;
        public event Action TeleportationStarted;
        public event Action TeleportationEnded;

        //Public
        public void BlockTeleportation(object blocker)
        {
            // Because duplicates are ignored, a blocker added twice is freed by a single
            // UnBlockTeleportation call. The event fires with the current value even when nothing
            // changed.
            if(!m_teleportationBlockers.Contains(blocker)) m_teleportationBlockers.Add(blocker);
            CanTeleportChanged?.Invoke(CanTeleport);
        }

        public void UnBlockTeleportation(object blocker)
        {
            if(m_teleportationBlockers.Contains(blocker)) m_teleportationBlockers.Remove(blocker);
            CanTeleportChanged?.Invoke(CanTeleport);
        }

        public void StartTeleportation()
        {
            // StartTeleportation and EndTeleportation only relay events and do not check
            // CanTeleport.
            TeleportationStarted?.Invoke();
        }

        public void EndTeleportation()
        {
            TeleportationEnded?.Invoke();
        }

        public void Reset()
        {
            // The event fires with true before the list is cleared, so a handler that reads
            // CanTeleport during this call still sees false.
            if (!CanTeleport)
            {
                CanTeleportChanged?.Invoke(true);
            }
            m_teleportationBlockers.Clear();
        }
    }
}
