/*
 * Holds the local player's colocation state and announces changes through events. Turning
 * IsColocationActive on blocks teleportation and listens for XR boundary changes. Turning it off
 * undoes both and resets the session ID, and every session ID assignment is published to the
 * Photon local player's custom properties. The active flag and saved spatial anchor ID are stored
 * in PlayerPrefs and restored by the constructor through the same setters. StartHosting,
 * StartJoining and NotifyAlignmentChanged only raise events.
 */
using Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using ExitGames.Client.Photon;

namespace Talneto.LanraTixPlatform.Systems.Colocation
{
    public class ColocationService : IColocationService
    {
        private bool m_isColocationActive = false;
        private Guid m_colocationSessionID = Guid.Empty;
        private Guid m_savedSpatialAnchorID = Guid.Empty;

        private ITeleportationService m_teleportationService;
        private XRInputSubsystem m_inputSubsystem;

        public event Action<bool> ColocationActiveChanged;
        /// <summary>
        /// BeforeColocationActiveChanged receives the old value, while ColocationActiveChanged and
        /// AfterColocationActiveChanged receive the new one, so subscribers can act on either side
        /// of the change.
        /// </summary>
        public event Action<bool> BeforeColocationActiveChanged;
        public event Action<bool> AfterColocationActiveChanged;
        public event Action ColocationHostRequested;
        public event Action ColocationJoinRequested;
        public event Action ColocationBoundaryChanged;
        public event Action<AlignmentInfo> ColocationAlignmentUpdated;
        public event Action<Guid> ColocationSessionIDChanged;

        private readonly string m_colocationActiveName = "ColocationActive";
        private readonly string m_colocationIDName = "ColocationAnchorID";


        /// <summary>
        /// Key under which the session ID string is published on the Photon local player.
        /// </summary>
        public static readonly string ColocationIDRoomName = "ColocationID";

        public bool IsColocationActive
        {
            get
            {
                return m_isColocationActive;
            }
            set
            {
                // Assigning the current value returns early, so no events fire and PlayerPrefs is
                // left untouched.
                if (m_isColocationActive == value)
                {
                    return;
                }

                BeforeColocationActiveChanged?.Invoke(m_isColocationActive);

                m_isColocationActive = value;
                if (m_isColocationActive)
                {
                    // The boundary listener is attached only if an XR input subsystem exists;
                    // teleportation is blocked either way.
                    if (TryGetInputSybsystem(out _))
                    {
                        m_inputSubsystem.boundaryChanged += OnHandleBoundaryChanged;
                    }
                    m_teleportationService.BlockTeleportation(this);
                }
                else
                {
                    if (TryGetInputSybsystem(out _))
                    {
                        m_inputSubsystem.boundaryChanged -= OnHandleBoundaryChanged;
                    }
                    m_teleportationService.UnBlockTeleportation(this);
                    // Clears the session ID through its setter, which publishes the empty GUID and
                    // raises ColocationSessionIDChanged.
                    ColocationSessionID = Guid.Empty;
                }

                ColocationActiveChanged?.Invoke(m_isColocationActive);
                // Stored as 1 or 0 so the constructor can restore it on the next start.
                PlayerPrefs.SetInt(m_colocationActiveName, (m_isColocationActive ? 1 : 0));

                AfterColocationActiveChanged?.Invoke(m_isColocationActive);
            }
        }

        public Guid ColocationSessionID
        {
            get
            {
                return m_colocationSessionID;
            }
            // There is no equality check, so every assignment republishes to Photon and raises the
            // event, even when the value is unchanged.
            set
            {
                m_colocationSessionID = value;
                var local = PhotonNetwork.LocalPlayer;
                var hash = new Hashtable();
                hash.Add(ColocationIDRoomName, ColocationSessionID.ToString());
                local.SetCustomProperties(hash);
                ColocationSessionIDChanged?.Invoke(m_colocationSessionID);
            }
        }

        public Guid SavedSpatialAnchorID
        {
            get
            {
                return m_savedSpatialAnchorID;
            }
            set
            {
                m_savedSpatialAnchorID = value;
                // Stored as text and read back with Guid.Parse in the constructor.
                PlayerPrefs.SetString(m_colocationIDName, m_savedSpatialAnchorID.ToString());
            }
        }


        /// <summary>
        /// A stored true runs the full setter during construction, which blocks teleportation and
        /// attaches the boundary listener before anyone can subscribe to the events. A stored false
        /// matches the default, so the setter returns early.
        /// </summary>
        public ColocationService(ITeleportationService teleportationService)
        {
            m_teleportationService = teleportationService;

            if (PlayerPrefs.HasKey(m_colocationIDName))
            {
                // Guid.Parse throws FormatException if the stored text is not a GUID.
                m_savedSpatialAnchorID = Guid.Parse(PlayerPrefs.GetString(m_colocationIDName));
            }

            if (PlayerPrefs.HasKey(m_colocationActiveName))
            {
                IsColocationActive = PlayerPrefs.GetInt(m_colocationActiveName) != 0;
            }
        }

        public void StartHosting()
        {
            ColocationHostRequested?.Invoke();
        }

        public void StartJoining()
        {
            ColocationJoinRequested?.Invoke();
        }

        public void NotifyAlignmentChanged(Vector3 newPos, Quaternion newRot)
        {
            ColocationAlignmentUpdated?.Invoke(new AlignmentInfo(newPos, newRot));
        }

        /// <summary>
        /// Caches the first XR input subsystem found and reuses it on later calls; if none exists,
        /// it returns false and searches again on the next call.
        /// </summary>
        private bool TryGetInputSybsystem(out XRInputSubsystem xrInputSubsystem)
        {
            xrInputSubsystem = m_inputSubsystem;
            if (m_inputSubsystem == null)
            {
                List<XRInputSubsystem> xrInputSubsystems = new List<XRInputSubsystem>();
                SubsystemManager.GetSubsystems(xrInputSubsystems);
                if (xrInputSubsystems.Count > 0)
                {
                    m_inputSubsystem = xrInputSubsystems[0];
                }
                xrInputSubsystem = m_inputSubsystem;
            }

            return m_inputSubsystem != null;
        }

        private void OnHandleBoundaryChanged(XRInputSubsystem subsystem)
        {
            ColocationBoundaryChanged?.Invoke();
        }
    }
}
